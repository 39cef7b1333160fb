/*
 * Applies a PROFINET IO configuration to an M40 module through the provider's PROFINET M40
 * handlers. It also forwards validation and exception-state queries to those handlers.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.Structural.ProfinetIo
{
    internal sealed class ProfinetIoM40Strategy : IProfinetIoSubStrategy
    {
        /// <summary>
        /// Defaults to the shared provider; it can be reassigned to send the calls elsewhere.
        /// </summary>
        internal IModuleProvider Provider { private get; set; } = AnybusProvider.Instance;

        public void Setup(ProfinetIoConfiguration configuration)
        {
            // Objects are prepared first, then DHCP, IP address and subnet mask are written in
            // that order, and a failure skips the later steps.
            Provider.Modules.Profinet.M40.PrepareObjects();
            Provider.Modules.Profinet.M40.ConfigureDhcp(configuration);
            Provider.Modules.Profinet.M40.ConfigureIpAddress(configuration);
            Provider.Modules.Profinet.M40.ConfigureSubnetMask(configuration);
        }

        public void ValidateConfiguration(ProfinetIoConfiguration configuration)
        {
            Provider.Modules.Profinet.M40.ValidateConfiguration(configuration);
        }

        public string GetNetworkObjectExceptionInformation()
        {
            return Provider.Modules.Profinet.M40.GetNetworkObjectExceptionInformation();
        }
    }
}
