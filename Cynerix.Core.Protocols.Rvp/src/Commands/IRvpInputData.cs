namespace Cynerix.Core.Protocols.Rvp.Commands
{
    /// <summary>
    /// Marks data that arrives from the remote viewer (or the link) and is handed to the workflow.
    /// </summary>
    public interface IRvpInputData
    {
    }
}
