/*
 * Folds two connection flags into one ConnectionState, and an active RVP connection outranks the
 * physical flag, so (false, true) still yields ActiveRvpConnection.
 */
namespace Cynerix.Core.Protocols.Rvp
{
    public static class ConnectionStateExtensions
    {
        public static ConnectionState FromBooleans(bool isPhysicallyConnected, bool rvpConnectionActive)
        {
            if (rvpConnectionActive)
            {
                return ConnectionState.ActiveRvpConnection;
            }

            if (isPhysicallyConnected)
            {
                return ConnectionState.PhysicallyConnected;
            }

            return ConnectionState.NotConnected;
        }
    }
}
