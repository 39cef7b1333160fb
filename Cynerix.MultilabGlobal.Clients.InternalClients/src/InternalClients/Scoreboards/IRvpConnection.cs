/*
 * Contract for a disposable connection to a physical RVP device: it connects with a configuration,
 * sends serializable commands, exposes its identity and places, and raises ConnectionLost.
 */
using Cynerix.Core.Protocols.Rvp;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Generation.V2;
using Cynerix.MultilabGlobal.Service.General.Place;
using System;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards
{
    public interface IRvpConnection<out T> : IDisposable  where T:IPhysicalRvp
    {
        Guid UniqueIdentifier { get; }

        Places[] Places { get; }

        T Physical { get; }

        event Action<Object> ConnectionLost;

        void Connect(RvpConfiguration configuration);

        void Send(IRvpSerializableCommand command);
    }
}
