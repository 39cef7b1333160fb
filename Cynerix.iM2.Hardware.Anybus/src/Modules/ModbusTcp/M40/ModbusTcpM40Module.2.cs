using System;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp.M40
{
    /// <summary>
    /// Instance numbers of the network configuration object of Modbus TCP M40 modules.
    /// </summary>
    internal enum NetworkConfigurationInstanceNumber : byte
    {
        /// <summary>
        /// Only instances from 3 upwards are listed, and numbers 1, 2, 18 and 19 are skipped; each
        /// value is sent to the module as the instance number, so the values must not be
        /// renumbered.
        /// </summary>
        IpAddress = 3,
        SubnetMask = 4,
        Gateway = 5,
        Dhcp = 6,
        EthernetCommunicationSettings1 = 7,
        EthernetCommunicationSettings2 = 8,
        Dns1 = 9,
        Dns2 = 10,
        HostName = 11,
        DomainName = 12,
        SmtpServer = 13,
        SmtpUser = 14,
        SmtpPassword = 15,
        MdiSettings1 = 16,
        MdiSettings2 = 17,
        ModbusConnectionTimeout = 20,
        ProcessActiveTimeout = 21,
        WordOrder = 22
    }

    /// <summary>
    /// Network status bits of Modbus TCP M40 modules.
    /// </summary>
    [Flags]
    internal enum NetworkStatus : ushort
    {
        /// <summary>
        /// Disconnected is zero, so it can only be tested by equality, because a flag test against
        /// zero is always true.
        /// </summary>
        Disconnected = 0,
        CableConnected = 1,
        IpEstablished = 2,
        IpConflict = 4,
        CableConnectedPort1 = 8,
        CableConnectedPort2 = 16,
        /// <summary>
        /// ConnectionEstablishedPort1 is 10, which is CableConnectedPort1 (8) plus IpEstablished
        /// (2), so a flag test for it needs both bits set.
        /// </summary>
        ConnectionEstablishedPort1 = 10,
        /// <summary>
        /// ConnectionEstablishedPort2 is 18, which is CableConnectedPort2 (16) plus IpEstablished
        /// (2).
        /// </summary>
        ConnectionEstablishedPort2 = 18
    }
}

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Ethernet
{
    /// <summary>
    /// Represents access to Ethernet instance.
    /// </summary>
    internal interface IEthernetInstance : IInstanceBase
    {
        /// <summary>
        /// An event is passed a uint16 that represents the network status.
        /// Once retrieved, the event arguments will contain a set of bits,
        /// expressing network status information.
        /// </summary>
        event Action<ushort> NetworkStatusUpdated;
    }
}
