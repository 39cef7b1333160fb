/*
 * After installation, opens TCP ports in the firewall for remote desktop: the standard port 3389
 * plus the port configured in the local machine's RDP-Tcp registry key when that differs. Each
 * port is opened on its own, so one failure is logged and the remaining ports are still tried.
 * Once the port loop is reached, the action reports success even if every port failed.
 */
using System;
using System.Collections;
using Cynerix.iM2.General.Utils;
using Microsoft.Win32;
using System.Collections.Generic;

namespace Cynerix.iM2.General.Installation.CustomActions
{
    /// <summary>
    /// Allows the remote desktop port to punch through the firewall.
    /// </summary>
    [CustomActionAttribute(Severity = CustomActionSeverity.Verbose)]
    public class FirewallRemoteDesktopPermissionsAction : CustomAction
    {
        #region Operations

        const string REGISTRY_KEY = @"System\CurrentControlSet\Control\Terminal Server\WinStations\RDP-Tcp\";
        const string REGISTRY_KEY_PORTNUMBER = @"PortNumber";

        static readonly int DEFAULT_PORT = 3389;

        public override bool OnAfterInstall(IDictionary session)
        {
            List<int> ports = new List<int>();
            ports.Add(DEFAULT_PORT);
            // Opened read-only; a missing key leaves only the default port in the list.
            RegistryKey search = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(REGISTRY_KEY, false);
            if (search != null)
            {
                try
                {
                    // A missing PortNumber value falls back to "3389", which matches the entry
                    // already in the list and adds nothing.
                    string value = search.GetValue(REGISTRY_KEY_PORTNUMBER, DEFAULT_PORT.ToString(), RegistryValueOptions.None).ToString();
                    int port=DEFAULT_PORT;
                    if (!int.TryParse(value, out port))
                    {
                        // An unparseable value ends the whole action here, before any port is
                        // opened. The finally block still closes the key, and the dispatcher only
                        // logs the error because the class is marked Verbose.
                        throw new FormatException(string.Format("Unable to parse the port from {0}",value)); 
                    }
                    // Example: a PortNumber of 3390 gives ports {3389, 3390}, while a PortNumber
                    // of 3389 leaves just {3389}.
                    if (!ports.Contains(port))
                    {
                        Logger.Log("Remote desktop port probed from HKEY_LOCAL_MACHINE\\{0}: value = {1}", REGISTRY_KEY, value);
                        ports.Add(port);
                    }
                }
                finally
                {
                    search.Close();
                }
            }
            foreach (int port in ports)
            {
                try
                {
                    // The rule is named "Port N", for example "Port 3390", and covers TCP on all
                    // scopes and IP versions.
                    if (!Cynerix.iM2.General.Utils.Firewall.GloballyOpenPort(string.Format("Port {0}", port), port, NetFwTypeLib.NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, NetFwTypeLib.NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY))
                    {
                        throw new InvalidOperationException("Failure authorizing port " + port + " in the firewall");
                    }
                    Logger.Log("Port opened in firewall: {0}", port);
                }
                catch (Exception error)
                {
                    Logger.Log("Failure opening port in firewall: {0} ; CAUSE = {1} [{2}]", port, error.Message, error.GetType().FullName);
                }
            }
            return true;
        }
        #endregion
    }
}
