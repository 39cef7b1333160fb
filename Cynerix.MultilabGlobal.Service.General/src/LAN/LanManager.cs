/*
 * Switches a Windows network adapter between DHCP and a fixed address by running netsh commands,
 * then confirms the change by re-reading the adapter list and matching the entry by name. Each
 * configure method throws InvalidOperationException when the re-read shows the adapter missing,
 * its DHCP state unknown, or a setting different from what was asked. The netsh runner throws
 * Win32Exception when netsh exits with a non-zero code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace Cynerix.MultilabGlobal.Service.General.LAN
{
    /// <summary>
    /// Helper class to get and set network settings
    /// </summary>
    public static class LanManager
    {
        /// <summary>
        /// List of all network adapters
        /// </summary>
        public static List<AdapterInfo> GetAdapters()
        {
            return AdapterInfo.FindAll(null, null, null, null, null);
        }

        /// <summary>
        /// Enable DHCP for a specific adapter
        /// </summary>
        public static void ConfigureDHCP(AdapterInfo adapter)
        {
            // Does nothing when DHCP is already on; an unknown state (null) is treated as off and
            // reconfigured.
            if (adapter.DhcpEnabled == null || adapter.DhcpEnabled == false)
            {
                ExecuteNetShCommand(String.Format("int ip set address \"{0}\" dhcp", QuoteSafe(adapter.Name)));
                ExecuteNetShCommand(String.Format("int ip set dns \"{0}\" dhcp ", QuoteSafe(adapter.Name)));

                var updated = GetAdapters().FirstOrDefault(item => item.Name == adapter.Name);
                if (updated == null)
                    throw new InvalidOperationException("Network adapter not found: " + adapter.Name);

                if (updated.DhcpEnabled == null)
                    throw new InvalidOperationException("Unable to verify whether DHCP is enabled: " + adapter.Name);

                if (updated.DhcpEnabled == false)
                    throw new InvalidOperationException("Failed to set DHCP: " + adapter.Name);
            }
        }

        /// <summary>
        /// Set fixed Ip for a network adapter with network settings
        /// </summary>
        public static void ConfigureFixedIP(AdapterInfo adapter, IPAddress ipAddress, IPAddress gateway, IPAddress subnet, bool verifyGateway = true)
        {
            ExecuteNetShCommand(String.Format("int ip set address \"{0}\" static {1} {2} {3} ", QuoteSafe(adapter.Name), ipAddress.ToString(), subnet.ToString(), (gateway == null)? "":gateway.ToString()));
            // The gateway address is also set as the primary DNS server, and DNS is left untouched
            // when no gateway is given.
            if (gateway != null)
                ExecuteNetShCommand(String.Format("int ip set dns \"{0}\" static {1} primary ", QuoteSafe(adapter.Name), gateway.ToString()));
            // Waits two seconds before re-reading so the new settings have time to show up in the
            // adapter list.
            Thread.Sleep(2000);

            string expectedGateway = (gateway == null) ? null : gateway.ToString();

            var updated = LanManager.GetAdapters().FirstOrDefault(item => item.Name == adapter.Name);
            if (updated == null)
                throw new InvalidOperationException("Network adapter not found: " + adapter.Name);

            if(updated.DhcpEnabled == null)
                throw new InvalidOperationException("Unable to verify whether fixed ip is set: " + adapter.Name);

            if (updated.DhcpEnabled == true)
                throw new InvalidOperationException("Failed to set fixed IP: " + adapter.Name);

            // Addresses are compared as strings, so the adapter must report exactly the text
            // IPAddress.ToString produces.
            if (updated.IpAddress != ipAddress.ToString())
                throw new InvalidOperationException("Failed to set IP address: " + adapter.Name);

            if (verifyGateway)
            {
                // With no gateway given, this check passes only if the adapter reports a null
                // gateway.
                if (updated.DefaultGateway != expectedGateway)
                    throw new InvalidOperationException("Failed to set default gateway: " + adapter.Name);
            }

            if (updated.SubnetMask != subnet.ToString())
                throw new InvalidOperationException("Failed to set subnet mask: " + adapter.Name);
        }

        /// <summary>
        /// Removes double quotes so a name cannot end the quoted netsh argument early; a name like
        /// My "LAN" becomes My LAN.
        /// </summary>
        private static string QuoteSafe(string value)
        {
            return (value == null) ? null : value.Replace("\"", "");
        }

        internal static void ExecuteNetShCommand(string argument)
        {
            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            myProcess.StartInfo = new System.Diagnostics.ProcessStartInfo("netsh");
            myProcess.StartInfo.Arguments = argument;

            // Shell execution with the runas verb asks Windows to start netsh elevated; output
            // cannot be redirected this way, so a failure reports only the exit code.
            myProcess.StartInfo.UseShellExecute = true;
            myProcess.StartInfo.CreateNoWindow = true;
            myProcess.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            myProcess.StartInfo.Verb = "runas";
            myProcess.Start();
            myProcess.WaitForExit();
            var errorCode = myProcess.ExitCode;
            if (errorCode != 0)
                throw new System.ComponentModel.Win32Exception(errorCode, "Exception " + errorCode.ToString());
        }
    }
}
