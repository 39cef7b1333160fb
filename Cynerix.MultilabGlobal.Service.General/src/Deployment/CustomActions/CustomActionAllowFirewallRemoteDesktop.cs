namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    using System;
    using Cynerix.iM2.General.Utils;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration.Install;
    using System.Globalization;

    using Cynerix.MultilabGlobal.Service.General.Utils;

    using Microsoft.Win32;

    /// <remarks />
    public class CustomActionAllowFirewallRemoteDesktop : CustomAction
    {
        /// <remarks />
        private const string REGISTRY_KEY = @"System\CurrentControlSet\Control\Terminal Server\WinStations\RDP-Tcp\";

        /// <remarks />
        private const string REGISTRY_KEY_PORTNUMBER = "PortNumber";

        /// <remarks />
        private static readonly int DEFAULT_PORT = 3389;

        /// <remarks />
        public CustomActionAllowFirewallRemoteDesktop(Installer installer)
            : base(installer, "AllowFirewallRemoteDesktop", "Allows remote desktop in the firewall.", false)
        {
        }

        /// <remarks />
        protected override bool OnShouldExecute(IDictionary state)
        {
            // Runs unconditionally; the base always returns true.
            return base.OnShouldExecute(state);
        }

        /// <remarks />
        protected sealed override void OnExecute(IDictionary state)
        {
            /*
             * Get port numbers to open
             */
            List<int> ports = new List<int>();

            // Default port
            ports.Add(DEFAULT_PORT);

            // Single port number (SINGLE INSTANCE)
            try
            {
                // The key is opened read-only; a missing key returns null and only the default
                // port is opened.
                using (RegistryKey settings = Registry.LocalMachine.OpenSubKey(REGISTRY_KEY, false))
                {
                    if (settings != null)
                    {
                        // The default value is used when PortNumber is absent; ToString covers
                        // both a string and a DWORD value.
                        string value = settings.GetValue(REGISTRY_KEY_PORTNUMBER, DEFAULT_PORT.ToString(), RegistryValueOptions.None).ToString();
                        int port = DEFAULT_PORT;
                        // A value that does not parse goes to the catch below, so only the default
                        // port is opened.
                        if (!int.TryParse(value, out port))
                        {
                            throw new FormatException(string.Format("Unable to parse the port from {0}", value));
                        }
                        // Prevents a duplicate rule when the configured port equals 3389.
                        if (!ports.Contains(port))
                        {
                            Log(@"Remote desktop port probed from HKEY_LOCAL_MACHINE\{0}: value = {1}", REGISTRY_KEY, value);
                            ports.Add(port);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log(@"Failure probing remote desktop port in: HKEY_LOCAL_MACHINE\{0} ; CAUSE = {1} [{2}]", REGISTRY_KEY, e.Message, e.GetType().FullName);
            }

            /*
             * Open ports in the firewall
             */
            foreach (int port in ports)
            {
                // Each port is tried separately, so one failure does not keep the others closed.
                try
                {
                    Firewall.CreateUniqueFirewallRule(string.Format("Port {0}", port), port.ToString(CultureInfo.InvariantCulture), true, "TCP", true);
                    Log("Port opened in firewall: {0}", port);
                }
                catch (Exception e)
                {
                    Log("Failure opening port in firewall: {0} ; CAUSE = {1} [{2}]", port, e.Message, e.GetType().FullName);
                }
            }
        }
    }
}
