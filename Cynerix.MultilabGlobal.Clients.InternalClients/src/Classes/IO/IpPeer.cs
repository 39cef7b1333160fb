using System;
using System.Net.Sockets;

namespace Cynerix.MultilabGlobal.Clients.Classes.IO
{
    /// <summary>
    /// A connection accepted by an IpListener: the socket is already open, so establishing it hands it over.
    /// </summary>
    public class IpPeer : IpConnection
    {
        public IpPeer(TcpClient accepted)
        {
            if (accepted == null)
                throw new ArgumentNullException("accepted");
            // Set before Open, so Connection names the remote end from the start.
            _client = accepted;
            _client.NoDelay = true;
        }

        /// <summary>Starts reading and sending on the accepted socket.</summary>
        public void Open()
        {
            EnsureConnectionOpen();
        }

        // After a close the client is gone (null), so the peer cannot be opened again.
        protected override TcpClient EstablishConnection()
        {
            return _client;
        }
    }
}
