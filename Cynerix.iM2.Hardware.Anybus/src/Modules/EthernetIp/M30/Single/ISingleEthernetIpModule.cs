/*
 * Configuration steps for a single-port M30 EtherNet/IP module: validate, prepare objects, and set
 * the IP address, subnet mask, DHCP and the consuming and producing instance numbers. It also
 * reads its one MAC address and the network exception text.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Single
{
    internal interface ISingleEthernetIpModule
    {
        void ValidateConfiguration(EthernetIpConfiguration configuration);

        void PrepareObjects();

        void ConfigureIpAddress(EthernetIpConfiguration configuration);

        void ConfigureSubnetMask(EthernetIpConfiguration configuration);

        void ConfigureDhcp(EthernetIpConfiguration configuration);

        void ConfigureConsumingInstanceNumber(EthernetIpConfiguration configuration);

        void ConfigureProducingInstanceNumber(EthernetIpConfiguration configuration);
        byte[] GetMacAddress();
        string GetNetworkObjectExceptionInformation();
    }
}
