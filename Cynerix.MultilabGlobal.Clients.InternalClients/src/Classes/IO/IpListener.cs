using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.iM2.Logging;
using LogHelper = Cynerix.MultilabGlobal.Clients.InternalClients.LogHelper;

namespace Cynerix.MultilabGlobal.Clients.Classes.IO
{
    /// <summary>
    /// Accepts TCP connections on a port of every local address and keeps the open ones as IpPeers.
    /// </summary>
    public class IpListener : IpDevice
    {
        private readonly List<IpPeer> _peers = new List<IpPeer>();
        private TcpListener _listener;
        private Thread _acceptThread;

        public event Action<IpListener, IpPeer> ConnectionEstablished;

        public IpListener(int port, bool start)
        {
            Port = port;
            if (start)
                Start();
        }

        public int Port { get; }

        /// <summary>
        /// Calling Start again while the listener runs does nothing, and the lock keeps two callers
        /// from opening the port twice.
        /// </summary>
        public void Start()
        {
            CheckInvariant();
            lock (ThisLock)
            {
                if (_listener != null)
                    return;
                _listener = new TcpListener(IPAddress.Any, Port);
                _listener.Start();
                // A background thread does not keep the process alive once the foreground threads
                // end.
                _acceptThread = new Thread(Accept) { IsBackground = true, Name = "IpListener " + Port };
                _acceptThread.Start();
            }
        }

        private void Accept()
        {
            // Read once, because Dispose sets the field to null while this loop may still be
            // waiting on this instance.
            TcpListener listener = _listener;
            while (true)
            {
                TcpClient client;
                try
                {
                    // This blocks until a client connects. Stopping the listener makes it throw,
                    // which ends the loop.
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    break;
                }

                // A failure with one connection is logged, and the loop goes on accepting others.
                try
                {
                    var peer = new IpPeer(client);
                    peer.Closed += OnPeerClosed;
                    lock (_peers)
                        _peers.Add(peer);
                    // Handlers are attached before the peer starts reading, so no data is missed.
                    ConnectionEstablished?.Invoke(this, peer);
                    peer.Open();
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e, "failure accepting connection on port " + Port, TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                }
            }
        }

        private void OnPeerClosed(IpConnection connection, Exception fault)
        {
            lock (_peers)
                _peers.Remove((IpPeer)connection);
            // The peer is disposed on the thread pool, not inside its own Closed event.
            ThreadPool.QueueUserWorkItem(_ => connection.Dispose());
        }

        /// <summary>
        /// Sends the buffer to every connected peer, each on its own task; returns the number of peers it goes to.
        /// </summary>
        public int BroadCastAsync(byte[] buffer)
        {
            CheckInvariant();
            IpPeer[] peers;
            // Sending works on a copy, so peers that close meanwhile don't change the list being
            // walked, and no lock is held while sending.
            lock (_peers)
                peers = _peers.ToArray();
            foreach (IpPeer peer in peers)
                Task.Run(() => peer.Send(buffer)).ContinueWith(t => LogHelper.LogException(t.Exception, "failure sending to peer", TraceEventType.Warning, PriorityFilter.TCPIP),
                    TaskContinuationOptions.OnlyOnFaulted);
            // This is the count of peers sent to, not of sends that succeeded; a failed send only
            // logs a warning.
            return peers.Length;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Stopping first makes the waiting AcceptTcpClient throw, so the accept thread can
                // end within the Join below.
                _listener?.Stop();
            }
            finally
            {
                _listener = null;
            }
            _acceptThread?.Join(1000);
            IpPeer[] peers;
            lock (_peers)
            {
                peers = _peers.ToArray();
                _peers.Clear();
            }
            foreach (IpPeer peer in peers)
            {
                // The handler is detached first, so disposing the peer doesn't run OnPeerClosed
                // and queue a second Dispose.
                peer.Closed -= OnPeerClosed;
                peer.Dispose();
            }
            ConnectionEstablished = null;
            base.Dispose(disposing);
        }
    }
}
