/*
 * Applies an EtherNet/IP configuration to a dual M30 module by handing each step to the dual M30
 * handlers reached through the provider. Validation and exception-state queries are forwarded to
 * the same handlers.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.Structural.EthernetIp
{
    internal class EthernetIpM30DualStrategy : IEthernetIpSubStrategy
    {
        /// <summary>
        /// Defaults to the shared provider; it can be reassigned to send the calls elsewhere.
        /// </summary>
        internal IModuleProvider Provider { private get; set; } = AnybusProvider.Instance;

        /// <summary>
        /// Objects are prepared first, then DHCP, IP address, subnet mask and the consuming and
        /// producing instance numbers are written in that order; an exception stops the remaining
        /// steps and reaches the caller.
        /// </summary>
        public void Setup(EthernetIpConfiguration currentConfiguration)
        {
            Provider.Modules.EthernetIp.M30.Dual.PrepareObjects();
            Provider.Modules.EthernetIp.M30.Dual.ConfigureDhcp(currentConfiguration);
            Provider.Modules.EthernetIp.M30.Dual.ConfigureIpAddress(currentConfiguration);
            Provider.Modules.EthernetIp.M30.Dual.ConfigureSubnetMask(currentConfiguration);
            Provider.Modules.EthernetIp.M30.Dual.ConfigureConsumingInstanceNumber(currentConfiguration);
            Provider.Modules.EthernetIp.M30.Dual.ConfigureProducingInstanceNumber(currentConfiguration);
        }

        public void ValidateConfiguration(EthernetIpConfiguration currentConfiguration)
        {
            Provider.Modules.EthernetIp.M30.Dual.ValidateConfiguration(currentConfiguration);
        }

        public string GetNetworkObjectExceptionInformation()
        {
            return Provider.Modules.EthernetIp.M30.Dual.GetNetworkObjectExceptionInformation();
        }
    }
}
