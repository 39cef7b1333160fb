namespace Cynerix.Core.Protocols.Rvp.Commands
{
    /// <summary>
    /// A command that can describe its payload for the log.
    /// </summary>
    public interface ILoggableCommand
    {
        string RetrievePayloadInformation();
    }
}
