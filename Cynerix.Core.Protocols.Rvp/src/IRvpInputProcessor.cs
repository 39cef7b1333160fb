using Cynerix.Core.Protocols.Rvp.Commands;

namespace Cynerix.Core.Protocols.Rvp
{
    /// <summary>
    /// Takes each command read from the link.
    /// </summary>
    public interface IRvpInputProcessor
    {
        void Process(IRvpDeserializableCommand command);
    }
}
