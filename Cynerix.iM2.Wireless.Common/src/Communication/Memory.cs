namespace Cynerix.iM2.Wireless.Common.Communication
{
    /// <summary>
    /// Describes a memory to store configurations to.
    /// </summary>
    public enum Memory
    {
        /// <summary>
        /// Volatile memory, gets lost after power cycle.
        /// </summary>
        Volatile,
        /// <summary>
        /// Non-volatile memory, will not be lost when power is lost.
        /// </summary>
        NonVolatile
    }
}
