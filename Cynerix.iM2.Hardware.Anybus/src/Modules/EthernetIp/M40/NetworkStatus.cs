/*
 * Status flags with the same values as the dual-port M30 table; 0xA and 0x12 each combine one
 * port's cable bit with IpEstablished.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M40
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
