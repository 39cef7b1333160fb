using System;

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
