using System;
using System.Threading.Tasks;

namespace Cynerix.Core.Protocols.Rvp
{
    /// <summary>
    /// The byte link to one remote viewer.
    /// </summary>
    public interface IPhysicalRvp : IDisposable
    {
        string Identifier { get; }

        bool IsStarted { get; }

        bool IsDisposed { get; }

        /// <summary>
        /// Raised with each chunk of bytes the viewer sent; chunks need not match frames.
        /// </summary>
        event Action<byte[]> DataReceived;

        event Action ConnectionLost;

        void Start();

        void Stop();

        Task WriteAsync(byte[] data);
    }
}
