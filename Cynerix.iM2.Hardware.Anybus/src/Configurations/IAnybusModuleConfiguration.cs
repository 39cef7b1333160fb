using System;

namespace Cynerix.iM2.Hardware.Anybus.Configurations
{
    /// <summary>
    /// Class for configuring the io over all properties like name, buffer size etc.
    /// </summary>
    public interface IAnybusModuleConfiguration : IEquatable<IAnybusModuleConfiguration>
    {
        /// <summary>
        /// Buffer sizes in bytes for output and input process data.
        /// </summary>
        ushort OutputBufferSize { get; }
        ushort InputBufferSize { get; }
    }
}
