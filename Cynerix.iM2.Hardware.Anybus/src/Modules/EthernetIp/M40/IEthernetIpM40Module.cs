/*
 * Configuration steps for an M40 EtherNet/IP module, the same set as the dual-port M30: validate,
 * prepare objects, and set the IP address, subnet mask, DHCP and the consuming and producing
 * instance numbers. It also reads the MAC address of each of two ports and the network exception
 * text.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M40
{
    internal interface IEthernetIpM40Module
    {
        void ValidateConfiguration(EthernetIpConfiguration configuration);

        void PrepareObjects();

        void ConfigureIpAddress(EthernetIpConfiguration configuration);

        void ConfigureSubnetMask(EthernetIpConfiguration configuration);

        void ConfigureDhcp(EthernetIpConfiguration configuration);

        void ConfigureConsumingInstanceNumber(EthernetIpConfiguration configuration);

        void ConfigureProducingInstanceNumber(EthernetIpConfiguration configuration);
        byte[] GetMacAddressPort1();
        byte[] GetMacAddressPort2();
        string GetNetworkObjectExceptionInformation();
    }
}
