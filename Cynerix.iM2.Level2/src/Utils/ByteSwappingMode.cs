using System;

namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Defines a byte swapping mode.
    /// </summary>
    [Serializable]
    public enum ByteSwappingMode
    {
        /// <summary>
        /// Bytes must not be swapped.
        /// </summary>
        None,
        /// <summary>
        /// Only byte pairs must be swapped.
        /// </summary>
        Pair,
        /// <summary>
        /// Bytes swapping in groups byte of four.
        /// </summary>
        Quad,
        /// <summary>
        /// Bytes are not swapped and each changed item is sent on its own.
        /// </summary>
        FirstPass
    }
}
