using System;

namespace Cynerix.iM2.Level2.Utils
{
    
    /// <summary>
    /// Data status.
    /// </summary>
    [Serializable]
    public enum DataState
    {
        /// <summary>
        /// Property is initialized, but not used.
        /// </summary>
        Unused,

        /// <summary>
        /// Property is initialized and used, but not filled with valid data.
        /// </summary>
        Invalid,

        /// <summary>
        /// Property is initialized and filled with data.
        /// </summary>
        Valid,
    }
}
