namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Determines the endianness of a host.
    /// </summary>
    public enum ByteOrder
    {
        /// <summary>
        /// Data uses a LSB-first format.
        /// </summary>
        LittleEndian,

        /// <summary>
        /// Data uses a MSB-first format.
        /// </summary>
        BigEndian
    }
}
