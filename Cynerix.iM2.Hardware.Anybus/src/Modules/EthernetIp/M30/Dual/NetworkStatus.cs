/*
 * Network status flags. The per-port connection values combine bits: 0xA is CableConnectedPort1
 * (0x8) plus IpEstablished (0x2), and 0x12 is CableConnectedPort2 (0x10) plus IpEstablished.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Dual
{
    [Flags]
    internal enum NetworkStatus : ushort
    {
        Disconnected = 0x0,
        CableConnected = 0x1,
        IpEstablished = 0x2,

        CableConnectedPort1 = 0x8,
        CableConnectedPort2 = 0x10,

        ConnectionEstablishedPort1 = 0xA,//port1 + connectionestablished
        ConnectionEstablishedPort2 = 0x12,//port2 + connectionestablished
    }
}
