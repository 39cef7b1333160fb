/*
 * Applies an EtherNet/IP configuration to a single M30 module by handing each step to the single
 * M30 handlers reached through the provider. Validation and exception-state queries are forwarded
 * to the same handlers.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.Structural.EthernetIp
{
    internal class EthernetIpM30SingleStrategy : IEthernetIpSubStrategy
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
            Provider.Modules.EthernetIp.M30.Single.PrepareObjects();
            Provider.Modules.EthernetIp.M30.Single.ConfigureDhcp(currentConfiguration);
            Provider.Modules.EthernetIp.M30.Single.ConfigureIpAddress(currentConfiguration);
            Provider.Modules.EthernetIp.M30.Single.ConfigureSubnetMask(currentConfiguration);
            Provider.Modules.EthernetIp.M30.Single.ConfigureConsumingInstanceNumber(currentConfiguration);
            Provider.Modules.EthernetIp.M30.Single.ConfigureProducingInstanceNumber(currentConfiguration);
        }

        public void ValidateConfiguration(EthernetIpConfiguration currentConfiguration)
        {
            Provider.Modules.EthernetIp.M30.Single.ValidateConfiguration(currentConfiguration);
        }

        public string GetNetworkObjectExceptionInformation()
        {
            return Provider.Modules.EthernetIp.M30.Single.GetNetworkObjectExceptionInformation();
        }
    }
}
