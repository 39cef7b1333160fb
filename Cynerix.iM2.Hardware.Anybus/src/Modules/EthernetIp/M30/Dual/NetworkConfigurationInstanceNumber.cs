/*
 * Instance numbers of the dual-port network configuration objects. Compared with the single-port
 * table, Ethernet settings take two instances (7 and 8), which shifts DNS and later entries up by
 * one, and quick connect sits at 0x14.
 */
namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Dual
{
    internal enum NetworkConfigurationInstanceNumber : byte
    {
        IpAddress = 0x03,
        SubnetMask = 0x04,
        Gateway = 0x05,
        Dhcp = 0x06,
        EthernetCommunicationSettings1 = 0x7,
        EthernetCommunicationSettings2 = 0x8,
        Dns1 = 0x9,
        Dns2 = 0xa,
        HostName = 0xb,
        DomainName = 0xc,
        SmtpServer = 0xd,
        SmtpUser = 0xe,
        SmtpPassword = 0xf,
        QuickConnectEnableDisable = 0x14
    }
}
