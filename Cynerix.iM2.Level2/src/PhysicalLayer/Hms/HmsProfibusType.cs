namespace Cynerix.iM2.Level2.PhysicalLayer.Hms
{
    /// <summary>
    /// HMS Profibus module types.
    /// </summary>
    /// <remarks>
    /// See HMS Profibus Gateway user manual, section 6.1.
    /// </remarks>
    public enum HmsProfibusType : ushort
    {
        /// <summary>
        /// Profibus NT module.
        /// </summary>
        M30,

        /// <summary>
        /// Profibus PCI/104 module.
        /// </summary>
        M40
    }
}
