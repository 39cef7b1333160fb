/*
 * Configures a PROFIBUS M40 module through the provider's M40 handlers. It writes a fixed ident
 * number and forwards validation and exception-state queries to those handlers.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.Structural.Profibus
{
    internal sealed class ProfibusM40Strategy : IProfibusSubStrategy
    {
        internal IModuleProvider Provider { private get; set; } = AnybusProvider.Instance;

        public void Setup(ProfibusConfiguration currentConfiguration)
        {
            // Node address, ident number and configuration data are written in this order; unlike
            // M30, no buffer mode is configured.
            Provider.Modules.Profibus.M40.ConfigureNodeAddress(currentConfiguration);
            Provider.Modules.Profibus.M40.ConfigureIdentNumber(6165);
            Provider.Modules.Profibus.M40.ConfigureConfigurationData(currentConfiguration);
        }

        public void ValidateConfiguration(ProfibusConfiguration currentConfiguration)
        {
            Provider.Modules.Profibus.M40.ValidateConfiguration(currentConfiguration);
        }

        public string GetNetworkObjectExceptionInformation()
        {
            return Provider.Modules.Profibus.M40.GetNetworkObjectExceptionInformation();
        }
    }
}
