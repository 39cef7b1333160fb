using System;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo.M40
{
    /// <summary>
    /// Network status bits of Profinet IO M40 modules.
    /// </summary>
    [Flags]
    internal enum NetworkStatus : ushort
    {
        Disconnected = 0,
        CableConnected = 1,
        IpEstablished = 2,
        /// <summary>
        /// The port values are single bits, 8 and 16, so they combine with CableConnected and
        /// IpEstablished.
        /// </summary>
        CableConnectedPort1 = 8,
        CableConnectedPort2 = 16,
        /// <summary>
        /// Here 10 is 8 plus 2 and 18 is 16 plus 2, so each of these tests needs two bits set.
        /// </summary>
        ConnectionEstablishedPort1 = 10,
        ConnectionEstablishedPort2 = 18
    }
}
