/*
 * Status flags; ConnectionEstablished (0x3) is CableConnected and IpEstablished set together.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Modules.EthernetIp.M30.Single
{
    [Flags]
    internal enum NetworkStatus : ushort
    {
        Disconnected = 0x0,
        CableConnected = 0x1,
        IpEstablished = 0x2,
        ConnectionEstablished = 0x3
    }
}
