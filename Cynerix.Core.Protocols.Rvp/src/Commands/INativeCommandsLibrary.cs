namespace Cynerix.Core.Protocols.Rvp.Commands
{
    internal interface INativeCommandsLibrary
    {
        /// <summary>
        /// Takes the command instance rather than its type, so an implementation can inspect
        /// content.
        /// </summary>
        bool IsNative(IRvpSerializableCommand command);
    }
}
