using System;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    /// <summary>
    /// Represents a physical interface on the Level 2.
    /// </summary>
    public interface IPhysical : IPhysicalClient, IDisposable
    {
        /// <summary>
        /// Raised after data has been received by this physical interface.
        /// </summary>
        event Action<object, byte[]> Read;
    }
}
