/*
 * Instance numbers of the M40 network configuration objects. They match the dual-port M30 table
 * through 0xf, add two MDI settings instances at 0x10 and 0x11, and keep quick connect at 0x14.
 */
namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M40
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
        MdiSettings1 = 0x10,
        MdiSettings2 = 0x11,
        QuickConnect = 0x14
    }
}
