using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.Collections;
using System.Configuration.Install;
using System.Xml;
using System.Management;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    /// <summary>
    ///     Custom action that open firewall ports used for network communication by the service.
    /// </summary>
    /// <remarks>
    ///     Prior to the custom action, firewall ports are probed from the configuration file.
    ///     
    /// REQUIRES STATE:
    /// -
    /// </remarks>
    /// <seealso cref="Properties.AssemblyPath"/>
    public class CustomActionAllowFirewallServicePorts : CustomActionConfigurationFileAware
    {
        /// <summary>
        ///     the default ports to include
        /// </summary>
        private static readonly int[] DEFAULT_PORTS = new int[]
        {
            80, 
            8080, 
            808
        };

        /// <summary>
        ///     A regex to pickup port numbers from URL strings.
        /// </summary>
        private static readonly Regex PORT_PATTERN = new Regex("(?<=[:])([0-9]+)", RegexOptions.Compiled);
 
        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The parent installer.
        /// </param>
        public CustomActionAllowFirewallServicePorts(Installer installer)
            : base(installer, "AllowFirewallServicePorts", "Allows the service ports in the firewall.", false)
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
        protected override bool OnShouldExecute(IDictionary state)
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
            string configPath = GetConfigFile(state);
            XmlDocument document = new XmlDocument();

            document.Load(configPath);

            // The defaults are always opened, even when the configuration names no address at all.
            List<int> ports = new List<int>(DEFAULT_PORTS);

            Log("Configuration file opened: {0}", configPath);

            // seek out port numbers in service addressing
            foreach(XmlNode node in document.SelectNodes("/descendant::*/services/service/descendant::*/@baseAddress|descendant::*/@address"))
            {
                string url = node.Value;

                // probe baseAddresses, addresses for port numbers
                foreach(Match match in PORT_PATTERN.Matches(url))
                {
                    // A digit run too long for an int makes Convert.ToInt32 throw, which is not
                    // caught here and ends the action.
                    int port = Convert.ToInt32(match.Value);

                    // Duplicates are skipped so each port gets one rule and one log line.
                    if(!ports.Contains(port))
                    {
                        ports.Add(port);

                        Log("Port probed: {0} FROM: {1}", port, url);
                    }
                }
            }

            // allow a port of each address in firewall
            foreach(int port in ports)
            {
                try
                {
                    // Each port is tried on its own; one failed rule is logged and the loop goes
                    // on to the next port.
                    Firewall.CreateUniqueFirewallRule(string.Format("Port {0}", port), port.ToString(), true, "TCP", true);

                    Log("Port opened in firewall: {0}", port);
                }
                catch(System.Exception e)
                {
                    Log("Failure opening port in firewall: {0} ; CAUSE = {1} [{2}]", port, e.Message, e.GetType().FullName);                    
                }
            }

        }
    }
}
