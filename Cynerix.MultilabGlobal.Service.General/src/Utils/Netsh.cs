using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.LAN;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The network interfaces as "netsh interface show interface" lists them (read by AdapterInfoNetsh), and their renaming.
    /// </summary>
    public static class Netsh
    {
        public struct NetInterfaceInfo
        {
            public string InterfaceName { get; set; }

            /// <summary>"Enabled" or "Disabled".</summary>
            public string AdminState { get; set; }

            /// <summary>"Connected" or "Disconnected".</summary>
            public string State { get; set; }
        }

        public static List<NetInterfaceInfo> GetNetInterfaces()
        {
            return AdapterInfoNetsh.FindAll().Select(a => new NetInterfaceInfo { InterfaceName = a.InterfaceName, AdminState = a.AdminState, State = a.State }).ToList();
        }

        /// <summary>
        /// Runs "netsh interface set interface name=.. newname=.."; a non-zero exit code throws with netsh's text.
        /// </summary>
        public static void ChangeNetInterfaceName(string oldName, string newName)
        {
            string applicationPath = @"C:\Windows\System32\netsh.exe";
            if (!File.Exists(applicationPath))
                applicationPath = "netsh";
            string arguments = string.Format("interface set interface name=\"{0}\" newname=\"{1}\"", oldName, newName);
            var startInfo = new ProcessStartInfo(applicationPath, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Win32Exception(process.ExitCode, "netsh " + arguments + ": " + output.Trim());
            }
        }
    }
}
