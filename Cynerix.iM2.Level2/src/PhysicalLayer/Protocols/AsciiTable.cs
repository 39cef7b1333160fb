namespace Cynerix.iM2.Level2.PhysicalLayer.Protocols
{
    /// <summary>
    /// Low-level ASCII table constants.
    /// </summary>
    public static class AsciiTable
    {
        /// <summary>
        /// Start of text.
        /// </summary>
        public const int STX = 0x2;

        /// <summary>
        /// End of text.
        /// </summary>
        public const int ETX = 0x3;
    }
}
