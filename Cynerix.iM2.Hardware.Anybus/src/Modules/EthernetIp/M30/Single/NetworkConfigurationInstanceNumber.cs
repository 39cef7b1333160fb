/*
 * Instance numbers of the single-port network configuration objects. The one Ethernet settings
 * instance at 7 puts DNS 1 at 8, and the rest follow in order up to 0xe.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Single
{
    internal enum NetworkConfigurationInstanceNumber : byte
    {
        IpAddress = 0x03,
        SubnetMask = 0x04,
        Gateway = 0x05,
        Dhcp = 0x06,
        EthernetCommunicationSettings = 0x7,
        Dns1 = 0x8,
        Dns2 = 0x9,
        HostName = 0xa,
        DomainName = 0xb,
        SmtpServer = 0xc,
        SmtpUser = 0xd,
        SmtpPassword = 0xe
    }
}
