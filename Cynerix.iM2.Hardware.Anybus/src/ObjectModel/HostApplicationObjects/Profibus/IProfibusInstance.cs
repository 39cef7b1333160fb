namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Profibus
{
    /// <summary>
    /// Provides access to Profibus configuration instances.
    /// </summary>
    internal interface IProfibusInstance : IInstanceBase
    {
        /// <summary>
        /// This holds a raw byte, which is the M30 BufferMode value.
        /// </summary>
        byte BufferMode { get; set; }

        ushort IdentNumber { get; set; }

        byte[] ConfigurationData { get; set; }
    }
}
