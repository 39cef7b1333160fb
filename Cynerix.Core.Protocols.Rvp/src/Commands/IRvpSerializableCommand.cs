namespace Cynerix.Core.Protocols.Rvp.Commands
{
    /// <summary>
    /// A command that can be written to the link as one frame: command id, payload length, payload.
    /// </summary>
    public interface IRvpSerializableCommand : ILoggableCommand
    {
        byte[] GetNetworkBytes();
    }
}
