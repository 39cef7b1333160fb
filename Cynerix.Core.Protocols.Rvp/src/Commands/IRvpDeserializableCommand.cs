namespace Cynerix.Core.Protocols.Rvp.Commands
{
    /// <summary>
    /// A command that can be read from the front of the received bytes.
    /// </summary>
    public interface IRvpDeserializableCommand : ILoggableCommand
    {
        /// <summary>
        /// False while the frame is incomplete; throws when the frame breaks the protocol.
        /// </summary>
        bool CanAccept(byte[] networkBytes);

        /// <summary>
        /// Reads the frame and returns the number of bytes used, header included.
        /// </summary>
        ushort Accept(byte[] networkBytes);
    }
}
