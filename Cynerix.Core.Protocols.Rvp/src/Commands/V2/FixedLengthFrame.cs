using Cynerix.Core.Protocols.Rvp.Exceptions;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    /// <summary>
    /// CanAccept of the commands whose frame has one fixed length: command id, length byte, then that
    /// many payload bytes.
    /// </summary>
    internal static class FixedLengthFrame
    {
        internal static bool CanAccept(byte[] networkBytes, RemoteViewerCommand commandId, int commandLength)
        {
            if (networkBytes.Length < commandLength + 2)
            {
                return false;
            }

            if (networkBytes[1] != commandLength)
            {
                throw new RvpProtocolViolationException($"Command length of command 0x{commandId.AsByte():X2} ({commandId}) was {networkBytes[1]}.")
                {
                    Data = { { "CommandId", $"{commandId.AsByte():X2}" }, { "ExpectedCommandLength", commandLength }, { "ActualCommandLength", networkBytes[1] } }
                };
            }

            return true;
        }
    }
}
