using System;
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
using System.IO;

namespace Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base
{
    /// <summary>
    ///     A custom action that is able to operate on a configuration file.
    /// </summary>
    public abstract class CustomActionConfigurationFileAware : CustomAction
    {
        /// <summary>
        ///     The name of the configuration file property.
        /// </summary>
        public const string PROPERTY_CONFIG_FILE = "ConfigFile";

        /// <summary>
        ///     The constructor for this type.
        /// </summary>
        /// <param name="installer">
        ///     The parent installer.
        /// </param>
        /// <param name="name">
        ///     The name of this action.
        /// </param>
        /// <param name="description">
        ///     The description of this action.
        /// </param>
        protected CustomActionConfigurationFileAware(Installer installer, string name, string description, bool critical)
            : base(installer, name, description, critical)
        {
        }

        /// <summary>
        ///     Inspects whether the input state is valid.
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

            // Subclasses call GetConfigFile again in OnExecute; both calls must resolve to the
            // same path.
            string configPath = GetConfigFile(state);

            if(!File.Exists(configPath))
            {
                throw new System.InvalidOperationException(string.Format("application configuration file not found: {0}", configPath));
            }

            return base.OnShouldExecute(state);
        }

        /// <summary>
        ///     Gets the configured config file.
        /// </summary>
        /// <param name="state">
        ///     The state to look for the configured config file in.
        /// </param>
        /// <returns>
        ///     The configured config file, or null if not configured.
        /// </returns>
        protected virtual string GetConfigFile(IDictionary state)
        {
            string configPath = "";

            try
            {
                configPath = GetValue<string>(state, PROPERTY_CONFIG_FILE);
            }
            catch (System.Exception e)
            { 
                /*
                 * old config has no property
                 */
                if (e is System.Collections.Generic.KeyNotFoundException || e is InvalidCastException)
                {
                    try
                    {
                        configPath = GetValue<string>(state, Properties.AssemblyPath) + ".config";
                    }
                    catch
                    {
                        // If the fallback also fails, the first error is rethrown instead of the
                        // fallback's error.
                        throw e;
                    }

                }
                else
                {
                    // Any other error from the lookup is rethrown unchanged.
                    throw;
                }

            }

            return configPath;
        }

        /// <summary>
        ///     Opens a configuration file to operate on.
        /// </summary>
        /// <param name="configPath">
        ///     The path to the config file to open.
        /// </param>
        /// <returns></returns>
        protected Configuration OpenConfigFile(string configPath)
        {
            // ConfigurationUserLevel.None opens only the mapped exe file, with no per-user layer
            // on top.
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() { ExeConfigFilename = configPath }, ConfigurationUserLevel.None);
        }
    }
}
