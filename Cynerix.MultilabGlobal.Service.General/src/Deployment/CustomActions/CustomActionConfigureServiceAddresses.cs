using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base;
using System;
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
using System.Xml;
using System.Management;
using System.Text.RegularExpressions;
using System.Xml.XPath;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    /// <summary>
    ///     Custom action that changes host address for services in the Service configuration file.
    /// </summary>
    /// <remarks>
    ///     Any occurence of localhost is translated to a host within the system, using either DNS or a configured IP4 address.
    ///     
    /// REQUIRES STATE:
    /// -
    /// </remarks>
    /// <seealso cref="Properties.AssemblyPath"/>
    public sealed class CustomActionConfigureServiceAddresses : CustomActionConfigurationFileAware
    {
        private const string LOCALHOST = "localhost";
        /// <summary>
        ///     A regex to pickup IP4 addresses.
        /// </summary>
        private static readonly Regex IP4_PATTERN = new Regex(@"^[0-9]+[.][0-9]+[.][0-9]+[.][0-9]+$", RegexOptions.Compiled);
 
        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The parent installer.
        /// </param>
        public CustomActionConfigureServiceAddresses(Installer installer)
            : base(installer, "ConfigureServiceAddresses", "Configures the service addresses.", false)
        {
 
        }

        /// <summary>
        ///     Validates prerequisites.
        /// </summary>
        /// <param name="state">
        ///     The current state.
        /// </param>
        /// <returns>
        ///     Whether the custom action should be executed.
        /// </returns>
        protected sealed override bool OnShouldExecute(IDictionary state)
        {
            return base.OnShouldExecute(state);
        }

        /// <summary>
        ///     Executes the custom action.
        /// </summary>
        /// <param name="state">
        ///     The current state.
        /// </param>
        protected sealed override void OnExecute(IDictionary state)
        {
            /*
             * Rename localhost with this machines host, using IP4 if possible, or DNS otherwise
             */
            string replacement = null;
            // Tracks whether any address was rewritten, so the file is saved only when needed.
            bool changed = false;

            /*
             * Open configured config file
             */
            string configPath = GetConfigFile(state);
            XmlDocument document = new XmlDocument();

            document.Load(configPath);

            Log("Configuration file opened: {0}", configPath);

            // find IP4 address

            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT IPAddress FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE' AND DHCPEnabled = 'FALSE'");

            // Static addresses come first: only adapters with IP enabled and DHCP disabled are
            // queried.
            foreach (ManagementObject managementObject in managementObjectSearcher.Get())
            {
                if (replacement != null)
                {
                    break;
                }

                // The first value shaped like a dotted IPv4 address wins; IPv6 entries in the same
                // array are skipped.
                foreach (string ipAddress in (string[])managementObject["IPAddress"])
                {
                    if (IP4_PATTERN.IsMatch(ipAddress))
                    {
                        replacement = ipAddress;

                        Log("IP4 address found: {0}", replacement);

                        break;
                    }
                }
            }

            // else find DNS name

            if (replacement == null)
            {
                ManagementObjectSearcher managementObjectSearcher2 = new ManagementObjectSearcher("SELECT DNSHostName FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE' AND DHCPEnabled = 'TRUE'");

                foreach (ManagementObject managementObject in managementObjectSearcher2.Get())
                {
                    if (replacement != null)
                    {
                        break;
                    }

                    replacement = (string)managementObject["DNSHostName"];

                    Log("DNS name found: {0}", replacement);
                }
            }

            /*
             * Swap 'localhost' for a host.
             */
            foreach (XmlNode node in document.SelectNodes("/descendant::*/services/service/descendant::*/@baseAddress|descendant::*/@address"))
            {
                string url = node.Value;

                // With no replacement found, every address stays as it was and the file is not
                // saved.
                if (replacement != null && url.Contains(LOCALHOST))
                {
                    string urlOld = node.Value;
                    // Replace is case-sensitive, so only the lower-case "localhost" is swapped, in
                    // every place it occurs in the URL.
                    node.Value = url.Replace(LOCALHOST, replacement);

                    Log("Service address changed: FROM: {0} TO: {1}", urlOld, node.Value);

                    changed = true;
                }
            }

            /*
             * Save do doc, if anything changed.
             */
            if (changed)
            {
                document.Save(configPath);

                Log("Configuration file saved: {0}", configPath);
            }

        }
    }
}
