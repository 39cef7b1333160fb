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
        BigEndian,

        /// <summary>
        /// Network order (MSB first) for 16-bit integers and for floats and the other wider values
        /// alike, so every multi-byte value is MSB first.
        /// </summary>
        NetInt16Float,

        /// <summary>
        /// Network order (MSB first) for 16-bit integers only; floats and the other wider values stay
        /// LSB first.
        /// </summary>
        NetInt16
    }
}
