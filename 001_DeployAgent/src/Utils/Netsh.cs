using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace DeployAgent.Utils
{
    /// <summary>
    /// The network interfaces as netsh lists and renames them.
    /// </summary>
    public static class Netsh
    {
        public class NetInterfaceInfo
        {
            public string InterfaceName { get; set; }
            /// <summary>"Connected" or "Disconnected".</summary>
            public string State { get; set; }
        }

        // Admin State, State, Type, then the name (which may hold spaces)
        private static readonly Regex InterfaceLine = new Regex(@"^\s*(\S+)\s+(\S+)\s+(\S+)\s+(\S.*?)\s*$");

        /// <summary>
        /// Reads the table of "netsh interface show interface".
        /// </summary>
        public static List<NetInterfaceInfo> GetNetInterfaces()
        {
            var interfaces = new List<NetInterfaceInfo>();
            bool table = false;
            foreach (string line in Run("interface show interface").Split('\n'))
            {
                if (line.StartsWith("---"))
                {
                    table = true;
                    continue;
                }
                var match = InterfaceLine.Match(line);
                if (table && match.Success)
                {
                    interfaces.Add(new NetInterfaceInfo { State = match.Groups[2].Value, InterfaceName = match.Groups[4].Value });
                }
            }
            return interfaces;
        }

        public static void ChangeNetInterfaceName(string oldName, string newName)
        {
            Run(string.Format("interface set interface name=\"{0}\" newname=\"{1}\"", oldName, newName));
        }

        /// <summary>
        /// Runs netsh and returns what it printed; a non-zero exit code throws with that text.
        /// </summary>
        private static string Run(string arguments)
        {
            var startInfo = new ProcessStartInfo("netsh.exe", arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new Win32Exception(process.ExitCode, "netsh " + arguments + ": " + output.Trim());
                }
                return output;
            }
        }
    }
}
