namespace Cynerix.Core.Protocols.Rvp
{
    /// <summary>
    /// NotConnected is first, so an unset state reads as NotConnected.
    /// </summary>
    public enum ConnectionState
    {
        NotConnected,
        PhysicallyConnected,
        ActiveRvpConnection,
    }
}
