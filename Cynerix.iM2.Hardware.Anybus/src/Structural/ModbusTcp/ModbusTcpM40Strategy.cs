/*
 * Applies a Modbus TCP configuration to an M40 module through the provider's M40 handlers. It also
 * forwards validation and exception-state queries to those handlers.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp.M40;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.Structural.ModbusTcp
{
    internal sealed class ModbusTcpM40Strategy : IModbusTcpSubStrategy
    {
        /// <summary>
        /// Defaults to the shared provider; it can be reassigned to send the calls elsewhere.
        /// </summary>
        internal IModuleProvider Provider { private get; set; } = AnybusProvider.Instance;

        /// <summary>
        /// Objects are prepared first, then DHCP, IP address and subnet mask are written in that
        /// order; an exception stops the later steps.
        /// </summary>
        public void Setup(ModbusTcpConfiguration currentConfiguration)
        {
            Provider.Modules.ModbusTcp.M40.PrepareObjects();
            Provider.Modules.ModbusTcp.M40.ConfigureDhcp(currentConfiguration);
            Provider.Modules.ModbusTcp.M40.ConfigureIpAddress(currentConfiguration);
            Provider.Modules.ModbusTcp.M40.ConfigureSubnetMask(currentConfiguration);
        }

        public void ValidateConfiguration(ModbusTcpConfiguration currentConfiguration)
        {
            Provider.Modules.ModbusTcp.M40.ValidateConfiguration(currentConfiguration);
        }

        public string GetNetworkObjectExceptionInformation()
        {
            return Provider.Modules.ModbusTcp.M40.GetNetworkObjectExceptionInformation();
        }
    }
}
