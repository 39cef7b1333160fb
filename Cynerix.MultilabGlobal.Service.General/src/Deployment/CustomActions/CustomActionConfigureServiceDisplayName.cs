using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base;
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    /// <summary>
    ///     Custom action that configured the service display name, per the product's version.
    /// </summary>
    /// <remarks>
    ///     This displayed in the Services control panel.
    ///     
    /// REQUIRES STATE:
    /// ProductVersion
    /// </remarks>
    /// <seealso cref="Properties.ProductVersion"/>
    public sealed class CustomActionConfigureServiceDisplayName : CustomActionServiceInstallerAware
    {
        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The parent installer.
        /// </param>
        public CustomActionConfigureServiceDisplayName(Installer installer, ServiceInstaller serviceInstaller)
            : base(installer, serviceInstaller, "ConfigureServiceDisplayName", "Configures the service display name.", false)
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
            if (state == null)
            {
                throw new System.InvalidOperationException("state not set");
            }

            if (state.Count == 0)
            {
                throw new System.InvalidOperationException("no state available");
            }

            if (GetValue<string>(state, Properties.ProductVersion).Length == 0)
            {
                throw new System.InvalidOperationException("ProductVersion not properly set");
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
            string version = GetValue<string>(state, Properties.ProductVersion);

            // An empty display name falls back to the service name before the version is appended.
            string displayNameOld = ServiceInstaller.DisplayName;

            if(displayNameOld == null || displayNameOld.Length == 0)
            {
                displayNameOld = ServiceInstaller.ServiceName;
            }

            // Running this twice appends the version twice, e.g. "Svc 1.0 1.0".
            string displayNameNew = displayNameOld + " " + version;

            ServiceInstaller.DisplayName = displayNameNew;

            Log("Service display name changed: OLD = {0} ; NEW = {1}", displayNameOld, displayNameNew);
        }
    }
}
