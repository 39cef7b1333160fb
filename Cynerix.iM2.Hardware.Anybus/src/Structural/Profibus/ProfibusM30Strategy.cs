/*
 * Configures a PROFIBUS M30 module through the provider's M30 handlers. It uses a buffer mode
 * fixed at construction and a fixed ident number, and forwards validation and exception-state
 * queries to the same handlers.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M30;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.Structural.Profibus
{
    internal sealed class ProfibusM30Strategy : IProfibusSubStrategy
    {
        /// <summary>
        /// Fixed to ProcessDataMode2; Setup and ValidateConfiguration both pass this one value, so
        /// validation checks the mode that setup writes.
        /// </summary>
        private readonly BufferMode _bufferMode;

        public ProfibusM30Strategy()
        {
            _bufferMode = BufferMode.ProcessDataMode2;
        }

        internal IModuleProvider Provider { private get; set; } = AnybusProvider.Instance;

        public void Setup(ProfibusConfiguration currentConfiguration)
        {
            // Node address, buffer mode, ident number and configuration data are written in this
            // order, and an exception stops the remaining steps.
            Provider.Modules.Profibus.M30.ConfigureNodeAddress(currentConfiguration);
            Provider.Modules.Profibus.M30.ConfigureBufferMode(_bufferMode);
            // The ident number is a constant here and differs from the one the M40 strategy
            // writes.
            Provider.Modules.Profibus.M30.ConfigureIdentNumber(6161);
            Provider.Modules.Profibus.M30.ConfigureConfigurationData(currentConfiguration);
        }

        public void ValidateConfiguration(ProfibusConfiguration currentConfiguration)
        {
            Provider.Modules.Profibus.M30.ValidateConfiguration(currentConfiguration, _bufferMode);
        }

        public string GetNetworkObjectExceptionInformation()
        {
            return Provider.Modules.Profibus.M30.GetNetworkObjectExceptionInformation();
        }
    }
}
