/*
 * Carries out EtherNet/IP setup for M40 modules by delegating to the M40 module helper from the
 * provider. Setup first prepares the module objects and then configures DHCP, IP address, subnet
 * mask, and the consuming and producing instance numbers, in that order. Validation and exception
 * information are passed straight through.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.Structural.EthernetIp
{
    internal class EthernetIpM40Strategy : IEthernetIpSubStrategy
    {
        /// <summary>
        /// Settable, so another IModuleProvider can be supplied before Setup is called.
        /// </summary>
        internal IModuleProvider Provider { private get; set; } = AnybusProvider.Instance;

        public void Setup(EthernetIpConfiguration currentConfiguration)
        {
            Provider.Modules.EthernetIp.M40.PrepareObjects();

            // Configure all modifiable instances.
            Provider.Modules.EthernetIp.M40.ConfigureDhcp(currentConfiguration);
            Provider.Modules.EthernetIp.M40.ConfigureIpAddress(currentConfiguration);
            Provider.Modules.EthernetIp.M40.ConfigureSubnetMask(currentConfiguration);
            Provider.Modules.EthernetIp.M40.ConfigureConsumingInstanceNumber(currentConfiguration);
            Provider.Modules.EthernetIp.M40.ConfigureProducingInstanceNumber(currentConfiguration);
        }

        public void ValidateConfiguration(EthernetIpConfiguration currentConfiguration)
        {
            Provider.Modules.EthernetIp.M40.ValidateConfiguration(currentConfiguration);
        }

        public string GetNetworkObjectExceptionInformation()
        {
            return Provider.Modules.EthernetIp.M40.GetNetworkObjectExceptionInformation();
        }
    }
}
