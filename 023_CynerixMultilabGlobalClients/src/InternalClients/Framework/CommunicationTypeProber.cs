namespace Cynerix.MultilabGlobal.Clients.InternalClients.Framework
{
    /// <summary>
    /// Has no members.
    /// </summary>
    public sealed class CommunicationTypeProber
    {
    }
}
