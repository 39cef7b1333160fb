using Cynerix.Core.Protocols.Rvp.Commands;

namespace Cynerix.Core.Protocols.Rvp
{
    /// <summary>
    /// Sends any command to the viewer, whatever the protocol version.
    /// </summary>
    public interface IUniversalOutputProxy
    {
        void Send(IRvpSerializableCommand command);
    }
}
