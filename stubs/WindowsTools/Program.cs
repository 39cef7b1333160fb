// Stand-ins for the Windows programs that DeployAgent's tasks start. The program is copied under each program's name
// and acts as the one it was started as. Every call is appended to $WINDOWS_TOOLS_DIR/calls.log (default
// <temp>/WindowsTools) as "<name> <arguments>". msiexec installs a package by registering it under the registry's
// Uninstall key (Mono's registry here) and uninstalls by removing that key; netsh lists and renames the network
// interfaces, starting from the machine's own; the others answer as their Windows programs do on success.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace WindowsTools
{
    public static class Program
    {
        const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        static readonly string Folder = Environment.GetEnvironmentVariable("WINDOWS_TOOLS_DIR") is string dir && dir.Length > 0
            ? dir : Path.Combine(Path.GetTempPath(), "WindowsTools");

        public static int Main(string[] args)
        {
            string name = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
            string line = string.Join(" ", args.Select(a => a.Contains(" ") ? "\"" + a + "\"" : a));
            Directory.CreateDirectory(Folder);
            File.AppendAllText(Path.Combine(Folder, "calls.log"), name + " " + line + Environment.NewLine);

            switch (name.ToLowerInvariant())
            {
                case "msiexec.exe": return Msiexec(args);
                case "netsh.exe":
                case "netsh": return Netsh(line);
                case "sc.exe": Console.WriteLine("[SC] " + (args.FirstOrDefault() ?? "") + " SUCCESS"); return 0;
                case "net.exe": Console.WriteLine("The command completed successfully."); return 0;
                case "sqlcmd.exe": Console.WriteLine("(0 rows affected)"); return 0;
                default: return 0; // ShutDown, cmd.exe, regsvr32
            }
        }

        /// <summary>
        /// /i package: the package is a text file of Property=Value lines (ProductCode, ProductName, ProductVersion,
        /// INSTALLLOCATION) standing for the MSI's Property table. /x {code} removes the product.
        /// </summary>
        static int Msiexec(string[] args)
        {
            string mode = args.FirstOrDefault()?.ToLowerInvariant();
            string target = args.Skip(1).FirstOrDefault();
            if (mode == "/i")
            {
                if (target == null || !File.Exists(target))
                    return 1619; // ERROR_INSTALL_PACKAGE_OPEN_FAILED
                var properties = File.ReadAllLines(target).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                    .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
                if (!properties.TryGetValue("ProductCode", out string code) || !Guid.TryParse(code, out Guid productCode)
                    || !properties.ContainsKey("ProductName"))
                    return 1620; // ERROR_INSTALL_PACKAGE_INVALID
                properties.TryGetValue("INSTALLLOCATION", out string location);
                if (!string.IsNullOrEmpty(location) && !File.Exists(location))
                    Directory.CreateDirectory(location);
                using (var key = Registry.LocalMachine.CreateSubKey(UNINSTALL + productCode.ToString("B").ToUpperInvariant()))
                {
                    key.SetValue("DisplayName", properties["ProductName"]);
                    key.SetValue("DisplayVersion", properties.TryGetValue("ProductVersion", out string version) ? version : "");
                    key.SetValue("InstallLocation", location ?? "");
                    key.SetValue("UninstallString", "MsiExec.exe /X" + productCode.ToString("B").ToUpperInvariant());
                    key.SetValue("WindowsInstaller", 1, RegistryValueKind.DWord);
                }
                return 0;
            }
            if (mode == "/x")
            {
                if (!Guid.TryParse(target, out Guid productCode))
                    return 1639; // ERROR_INVALID_COMMAND_LINE
                string key = UNINSTALL + productCode.ToString("B").ToUpperInvariant();
                using (var existing = Registry.LocalMachine.OpenSubKey(key))
                    if (existing == null)
                        return 1605; // ERROR_UNKNOWN_PRODUCT
                Registry.LocalMachine.DeleteSubKeyTree(key);
                return 0;
            }
            return 1639;
        }

        /// <summary>
        /// "interface show interface" prints the table; "interface set interface name=.. newname=.." renames. The
        /// table (State|Name lines) is kept in netsh.interfaces, first filled from the machine's interfaces.
        /// </summary>
        static int Netsh(string line)
        {
            string state = Path.Combine(Folder, "netsh.interfaces");
            if (!File.Exists(state))
                File.WriteAllLines(state, NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => (n.OperationalStatus == OperationalStatus.Up ? "Connected" : "Disconnected") + "|" + n.Name));
            var interfaces = File.ReadAllLines(state).Select(l => l.Split('|')).ToList();

            if (line.StartsWith("interface show interface", StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine();
                Console.WriteLine("Admin State    State          Type             Interface Name");
                Console.WriteLine(new string('-', 73));
                foreach (var i in interfaces)
                    Console.WriteLine("{0,-15}{1,-15}{2,-17}{3}", "Enabled", i[0], "Dedicated", i[1]);
                return 0;
            }
            var rename = Regex.Match(line, "^interface set interface \"?name=\"?(.+?)\"? \"?newname=\"?(.+?)\"?$", RegexOptions.IgnoreCase);
            if (rename.Success)
            {
                var found = interfaces.FirstOrDefault(i => i[1] == rename.Groups[1].Value);
                if (found == null)
                {
                    Console.WriteLine("The interface name is not registered with the router.");
                    return 1;
                }
                found[1] = rename.Groups[2].Value;
                File.WriteAllLines(state, interfaces.Select(i => i[0] + "|" + i[1]));
                return 0;
            }
            Console.WriteLine("The following command was not found: " + line);
            return 1;
        }
    }
}
