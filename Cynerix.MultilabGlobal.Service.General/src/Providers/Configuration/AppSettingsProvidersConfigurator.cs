/*
 * Builds the on-screen keyboard and message box providers by reflection from type names in the
 * OskProvider and MsgBoxProvider app settings and stores them in Providers.
 */
using System;
using System.Configuration;

namespace Cynerix.MultilabGlobal.Service.General.Providers.Configuration
{
    public class AppSettingsProvidersConfigurator : IProvidersConfigurator
    {
        public void Configurate()
        {
            try
            {
                // Type lookup ignores case and throws on failure, so a missing or unknown setting
                // reaches the empty catch, and the current provider is kept.
                Providers.OskProvider = Activator.CreateInstance(Type.GetType(ConfigurationManager.AppSettings["OskProvider"], true, true)) as IOskProvider;
            }
            catch
            {
            }

            try
            {
                Providers.MsgBoxProvider = Activator.CreateInstance(Type.GetType(ConfigurationManager.AppSettings["MsgBoxProvider"], true, true)) as IMsgBoxProvider;
            }
            catch
            {

            }
        }
    }
}
