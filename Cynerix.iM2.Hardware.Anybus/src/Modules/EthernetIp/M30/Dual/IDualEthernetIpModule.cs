/*
 * Configuration steps for a dual-port M30 EtherNet/IP module: validate the configuration, prepare
 * objects, and set the IP address, subnet mask, DHCP and the consuming and producing instance
 * numbers. It also reads the MAC address of each port and the network exception text.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Dual
{
    internal interface IDualEthernetIpModule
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
