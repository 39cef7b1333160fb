using System.Collections.Generic;

namespace Cynerix.Core.Protocols.Rvp.Commands
{
    public interface ICommandFactory
    {
        /// <summary>
        /// Reads the command at the front of <paramref name="networkBytes"/> and removes the bytes it
        /// used; false while the frame is incomplete.
        /// </summary>
        bool TryCreate(byte commandId, List<byte> networkBytes, IRvpLogger logger, out IRvpDeserializableCommand createdCommand);
    }
}
