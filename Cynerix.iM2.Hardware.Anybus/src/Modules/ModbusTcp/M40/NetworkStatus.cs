using System;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp.M40
{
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
