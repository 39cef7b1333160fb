namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network
{
    /// <summary>
    /// Byte order of the network data.
    /// </summary>
    internal enum DataFormat
    {
        /// <summary>
        /// The values start at 1, so the default of zero, default(DataFormat), matches neither
        /// name.
        /// </summary>
        Lsb = 1,
        Msb = 2
    }
}
