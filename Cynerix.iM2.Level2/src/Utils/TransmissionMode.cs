namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Defines a transmission mode.
    /// </summary>
    public enum TransmissionMode
    {
        /// <summary>
        /// Simplex communication.
        /// </summary>
        Rx,

        /// <summary>
        /// Duplex communication.
        /// </summary>
        Tx
    }
}
