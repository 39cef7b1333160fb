namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions
{
    using System;
    using System.Collections;
    using System.Configuration.Install;
    using System.IO;

    using Microsoft.Win32;

    /// <remarks />
    public sealed class CustomActionConfigureProductInstallLocation : CustomAction
    {
        /// <remarks />
        public CustomActionConfigureProductInstallLocation(Installer installer)
            : base(installer, "ConfigureProductInstallLocation", "Configures the product installation location.", false)
        {
        }

        /// <remarks />
        protected sealed override bool OnShouldExecute(IDictionary state)
        {
            /*
             * Validate installation state
             */
            if (state == null)
                throw new InvalidOperationException("state not set");
            if (state.Count == 0)
                throw new InvalidOperationException("no state available");
            // GetValue throws KeyNotFoundException or InvalidCastException for a missing or
            // non-string value; Execute reports either as a skip.
            if (string.IsNullOrEmpty(GetValue<string>(state, Properties.AssemblyPath)))
                throw new InvalidOperationException("AssemblyPath not properly set");
            // An empty ProductCode would open the Uninstall root itself rather than the product's
            // entry.
            if (GetValue<string>(state, Properties.ProductCode).Length == 0)
                throw new InvalidOperationException("ProductCode not properly set");

            return base.OnShouldExecute(state);
        }

        /// <remarks />
        private const string KEY_INSTALL_LOCATION = "InstallLocation";

        /// <remarks />
        protected sealed override void OnExecute(IDictionary state)
        {
            /*
             * Deployment data
             */
            string installLocation = Path.GetDirectoryName(GetValue<string>(state, Properties.AssemblyPath));
            string productCode = GetValue<string>(state, Properties.ProductCode);

            /*
             * Try to open registry key
             */
            string keyPath = string.Format("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{0}", productCode);
            // Opened writable under HKLM, which needs elevation; null means the product's entry
            // does not exist yet.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, true);
            if (key == null)
            {
                throw new InvalidOperationException(string.Format("failure opening HKEY_LM\\{0}", keyPath));
            }
            // An empty string is the fallback when no InstallLocation exists yet, so the log shows
            // an empty old value.
            string oldValue = (string)key.GetValue(KEY_INSTALL_LOCATION, string.Empty);
            string newValue = installLocation;
            // The value stored is the folder that holds the assembly, not the assembly path.
            key.SetValue(KEY_INSTALL_LOCATION, newValue);
            
            /*
             * Notify
             */
            Log("Product install location changed: REGKEY = HKEY_LM\\{0} ; OLD VALUE = {1} ; NEW VALUE = {2}", keyPath, oldValue, newValue);
        }
    }
}
