namespace Cynerix.MultilabGlobal.Service.General.Deployment
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;

    using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions;

    /// <remarks />
    [CLSCompliant(false)]
    public class CustomInstallerExt : CustomInstaller
    {
        /// <remarks />
        public CustomInstallerExt()
        {
        }

        /// <remarks />
        public CustomInstallerExt(IContainer container)
            : base(container)
        {
        }

        /// <remarks />
        protected override void OnRegisterCustomActions()
        {
            /*
             * Register predefined actions
             */
            _actionsBeforeInstall.Add(new CustomActionAuditCommandline(this));
            // Audit actions run before install and before uninstall in the order added;
            // CacheParameters has already run for install, so the audit of the cache can see the
            // parameters.
            _actionsBeforeInstall.Add(new CustomActionAuditParameters(this));
            _actionsBeforeInstall.Add(new CustomActionAuditCache(this));
            _actionsBeforeUninstall.Add(new CustomActionAuditCommandline(this));
            _actionsBeforeUninstall.Add(new CustomActionAuditParameters(this));
            _actionsBeforeUninstall.Add(new CustomActionAuditCache(this));
        }

        /// <remarks />
        protected override void CacheParameters(StringDictionary parameters, IDictionary cache)
        {
            // Base first, so keys set there can be overwritten by the values below.
            base.CacheParameters(parameters, cache);

            // Maintenance parameters
            foreach (string key in Enum.GetNames(typeof(Cynerix.MultilabGlobal.Service.General.Deployment.Properties)))
            {
                try
                {
                    // Same key rule as SaveValue(Properties): underscores removed, e.g.
                    // Assembly_Path becomes "AssemblyPath".
                    string actualKey = key.Replace("_", string.Empty);
                    // GetParameterValue throws KeyNotFoundException for parameters absent from the
                    // command line; these are skipped, leaving the cache without that key.
                    string actualValue = GetParameterValue(parameters, actualKey);

                    // Cache
                    SaveValue(cache, actualKey, actualValue);
                }
                catch (KeyNotFoundException)
                {
                    // no data, just continue;
                }
            }
        }
    }
}
