using System;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2
{
    public interface IRvpDriver : IDisposable
    {
        /// <summary>
        /// Plain EventHandler carries no state, so handlers read ConnectionState themselves.
        /// </summary>
        event EventHandler ConnectionStatusChanged;

        RvpConfiguration RvpConfiguration { get; }

        RvpVersion Version { get; }

        ConnectionState ConnectionState { get; }

        IDataTransmissionProxy Output { get; }

        void Initialize();
    }
}
