using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using NetFwTypeLib;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    /// <summary>
    ///     Custom action that allows the executable in the firewall.
    /// </summary>
    /// <remarks>
    /// REQUIRES STATE:
    /// -
    /// </remarks>
    /// <seealso cref="Properties.AssemblyPath"/>
    public class CustomActionAllowFirewallExecutable : CustomAction
    {
        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The parent installer.
        /// </param>
        public CustomActionAllowFirewallExecutable(Installer installer)
            : base(installer, "AllowFirewallExecutable", "Allows the executable in the firewall.", false)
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
            if (state == null)
            {
                throw new System.InvalidOperationException("state not set");
            }

            if (state.Count == 0)
            {
                throw new System.InvalidOperationException("no state available");
            }

            // Assumes GetValue returns a non-null string for a present key; the checks below then
            // reject an empty path before the firewall is touched.
            string assemblyPath = GetValue<string>(state, Properties.AssemblyPath);

            if (assemblyPath.Length == 0)
            {
                throw new System.InvalidOperationException("executable not properly set");
            }

            // A missing file stops the action here, so OnExecute can rely on the path pointing at
            // an existing executable.
            if (!File.Exists(assemblyPath))
            {
                throw new System.InvalidOperationException((string.Format("Executable not found: {0}", assemblyPath)));
            }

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

            string assemblyPath = GetValue<string>(state, Properties.AssemblyPath);
            // The rule is named after the file name only, e.g. "C:\App\Svc.exe" gives the rule
            // name "Svc.exe".
            string assemblyName = Path.GetFileName(assemblyPath);

            try
            {
                // A false result is turned into an exception so it reaches the same log line as a
                // thrown failure.
                if (!Firewall.AuthorizeApplication(assemblyName, assemblyPath, NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY))
                {
                    throw new System.InvalidOperationException("unspecified");
                }

                Log("Executable authorized in firewall: {0}", assemblyPath);
            }
            catch (System.Exception e)
            {
                // Failures are logged and swallowed, so a firewall error never aborts the install
                // from this action.
                Log("Failure authorizing executable in firewall: {0} ; CAUSE = {1} [{2}]", assemblyPath, e.Message, e.GetType().FullName);
            }

        }
    }
}
