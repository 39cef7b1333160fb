namespace Cynerix.iM2.Level2.PhysicalLayer.Protocols
{
    /// <summary>
    /// Identifies a communication protocol.
    /// </summary>
    public enum ProtocolId
    {
        /// <summary>
        /// No communication protocol.
        /// </summary>
        NoProtocol,

        /// <summary>
        /// STX/ETX.
        /// </summary>
        StxEtx,

        /// <summary>
        /// STX/BCC/ETX.
        /// </summary>
        StxBccEtx,

        /// <summary>
        /// STX/ETX/BCC.
        /// </summary>
        StxEtxBcc,
        
        /// <summary>
        /// Fiber optic cartridge OCP protocol.
        /// </summary>
        FiberCartridge,
    }
}
