using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Cynerix.iM2.General.Tasks;
using Cynerix.iM2.Logging;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    /// <summary>
    /// Represents a server implementation using Tcp/IP sockets.
    /// </summary>
    public class TcpIpServer : TcpIpBase
    {
        #region Inner Objects                

        /// <summary>
        /// Indicates the socket server.
        /// </summary>
        private TcpListener listener;
        /// <summary>
        /// Indicates the thread listing for incoming messages.
        /// </summary>
        private Thread listenThread;

        #endregion

        #region Lifespan and Destruction

        /// <summary>
        /// Initializes a new instance of TcpIpServer.
        /// </summary>        
        /// <param name="endPoint">the remoting IP address endpoint.</param>
        /// <param name="readBufferSize">indicates the size of the custom buffer
        /// used to store incoming messages.</param>
        /// <param name="maxConnections">indicates the maximum number of connections
        /// allowed.</param>
        public TcpIpServer(IPEndPoint endPoint, int readBufferSize, int maxConnections, int rxBacklogCapacity = 50)
            : base(endPoint)
        {
            this.ReadBufferSize = readBufferSize;
            this.MaxConnections = maxConnections;
            this.RxBacklogCapacity = rxBacklogCapacity;

            // during multiple application runs, when executed from development environment, the tcp listener is not closed after application
            // termination; thus new applications fails to allocate tcp server listener.

            this.listener = new TcpListener(this.EndPoint);            
            // Binding is retried up to 5 times, 5 seconds apart, so the constructor can block for
            // about 25 seconds before throwing.
            bool connected = false;
            int tryCount = 0;            
            while (!connected && tryCount < 5)
            {
                try
                {
                    this.listener.Start();
                    connected = true;
                }
                catch
                {
                    Thread.Sleep(5000);
                    // A fresh listener is created for each retry instead of reusing the one whose
                    // Start failed.
                    this.listener = new TcpListener(EndPoint);
                    ++tryCount;
                }
            }
            if (!connected)
            {
                throw new Exception(string.Format("Could not start the TcpIpServer on {0}", endPoint));
            }

            // Accepting starts inside the constructor; a peer can connect before the caller
            // subscribes to PeerAccepted or Read.
            this.listenThread = new Thread(this.Listen);
            this.listenThread.IsBackground = true;
            this.listenThread.Name = GetType().Name + "_ListenThread_" + listenThread.ManagedThreadId.ToString();
            this.listenThread.Start();
        }

        #endregion

        #region Properties        

        /// <summary>
        /// Indicates the size of the custom buffer used to store messages
        /// retrieved through all connection peers.
        /// </summary>
        public int ReadBufferSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates the maximum number of connections allowed for the server.
        /// </summary>
        public int MaxConnections
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates the lock object for the object.
        /// </summary>
        protected object connectionsLock = new object();

        /// <summary>
        /// Indicates all connections accepted by the server.
        /// </summary>
        private List<TcpPeer> connections;

        /// <summary>
        /// Gets the number of connections.
        /// </summary>
        public int ConnectionCount
        {
            get
            {
                lock (connectionsLock)
                {
                    // connections is null after disposal; the count is then 0 rather than an
                    // exception.
                    return (connections ?? new List<TcpPeer>()).Count;
                }
            }
        }

        /// <summary>
        /// Gets the array of connection endpoints.
        /// </summary>
        public IPEndPoint[] ConnectionEndPoints
        {
            get
            {
                lock (connectionsLock)
                {
                    List<TcpPeer> c = connections;
                    // After disposal this returns null, not an empty array.
                    return c == null ? null : c.Select(conn => conn.EndPoint).ToArray();
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Indicates the event to be raised when a peer is accepted.
        /// </summary>
        public event Action<TcpPeer> PeerAccepted;

        #endregion

        #region Messaging

        /// <summary>
        /// Reroutes data to all accepted peers.
        /// </summary>
        /// <param name="data">the data to send.</param>        
        /// <exception cref="Exception">transmission failure.</exception>
        protected override void OnWrite(byte[] data)
        {
            lock (connectionsLock)
            {
                if (connections != null)
                {
                    string hex = "0x " + BitConverter.ToString(data).Replace('-', ' ');
                    RaiseLevel2Log(String.Format("{0}: sending data to all connected peers: {1}", GetType().Name, hex));
                    // Peers are written in order on this thread while connectionsLock is held; a
                    // peer whose write throws stops the broadcast to the peers after it, and the
                    // exception reaches the write wrapper.
                    connections.ForEach(peer => { peer.Write(data); });
                }
            }
        }

        #endregion

        #region Object Housekeeping

        /// <summary>
        /// Overrides the base method to initialize inner objects.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            this.connections = new List<TcpPeer>();
        }

        /// <summary>
        /// Overrides the base method to clean up the instance.
        /// </summary>
        /// <param name="disposing">
        /// true to express that the method is invoked from the implementation of the 
        /// Dispose() method; otherwise; false.
        /// </param>        
        protected override void Dispose(bool disposing)
        {
            // The listener is stopped first so that no new peer is added while the peers below are
            // disposed.
            this.CloseConnection();

            lock (connectionsLock)
            {
                if (connections != null)
                {
                    // The peer_Disposed handler skips removal while this server is disposing, so
                    // the list is not changed during this ForEach.
                    connections.ForEach(peer => { peer.Dispose(); });
                    connections.Clear();
                    connections = null;
                }
            }

            base.Dispose(disposing);

            this.listener = null;
            this.listenThread = null;

            this.PeerAccepted = null;
        }

        public override void CloseAndCleanUp()
        {
            this.Dispose();
        }

        /// <summary>
        /// Raises the event PeerAccepted.
        /// </summary>
        /// <param name="peer">the accepted peer.</param>
        private void OnPeerAccepted(TcpPeer peer)
        {
            try
            {
                // Read is subscribed before Accepted starts the peer's listener, so no early data
                // is missed.
                peer.Read += peer_Read;
                peer.Accepted();
                if (this.PeerAccepted != null)
                {
                    this.PeerAccepted(peer);
                }

                RaiseLevel2Log(String.Format("{0}: peer accepted: {1}", GetType().Name, peer.EndPoint.ToString()));
            }
            catch (Exception x)
            {
                SyncLogger.LogException(x, String.Format("{0} failure on peer accepted: {1}", GetType().Name, x.Message));
                RaiseLevel2Log(String.Format("{0}: failure accepting peer", GetType().Name));
            }
        }

        /// <summary>
        /// Closes the connection with the client.
        /// </summary>        
        private void CloseConnection()
        {
            try
            {                
                RaiseLevel2Log(String.Format("{0}: stopping Tcp listener", GetType().Name));
                if (this.listener != null)
                {
                    this.listener.Stop();
                }

            }
            catch (Exception x)
            {
                SyncLogger.LogException(x, String.Format("{0} failure stopping listener: {1}", GetType().Name, x.Message));
            }
            
            try
            {             
                if (this.listenThread != null && !this.listenThread.Join(100))
                {                    
                    this.listenThread.Abort();
                }
            }
            catch (Exception x)
            {
                SyncLogger.LogException(x, String.Format("{0} failure aborting listener: {1}", GetType().Name, x.Message));
            }
            finally
            {
                this.listener = null;
                this.listenThread = null;
            }
        }

        /// <summary>
        /// Represents the backdoor thread to attemp to retrieve incoming messages.
        /// </summary>
        private void Listen()
        {                                                
            while (true)
            {                
                try
                {
                    // AcceptTcpClient throws once the listener is stopped; that leaves the loop
                    // and disposes the server asynchronously.
                    TcpPeer peer = new TcpPeer(this.listener.AcceptTcpClient(), this.ReadBufferSize, this.RxBacklogCapacity);
                    lock (connectionsLock)
                    {
                        // The peer's socket has already been accepted; a surplus peer is closed
                        // right away rather than left pending.
                        if (this.connections.Count == MaxConnections)
                        {
                            SyncLogger.LogWarn("{0} peer rejected: maximum number of peers connected: {1}", GetType().Name, MaxConnections);
                            RaiseLevel2Log(String.Format("{0}: peer rejected: maximum number of peers connected = {1}", GetType().Name, MaxConnections));                            
                            peer.Dispose();
                        }
                        else
                        {
                            this.connections.Add(peer);
                            peer.Disposed += peer_Disposed;
                            // Called under connectionsLock, so PeerAccepted handlers must not wait
                            // on threads that need this lock.
                            this.OnPeerAccepted(peer);
                        }
                    }
                }
                catch (ThreadAbortException x)
                {
                    SyncLogger.LogException(x, String.Format("{0} listener thread aborted", GetType().Name));
                    return;
                }
                catch (Exception x)
                {
                    SyncLogger.LogException(x, String.Format("{0} failure in listener: {1}", GetType().Name, x.Message));
                    RaiseLevel2Log(String.Format("{0}: failure in listener", GetType().Name));
                    break;
                }
            }

            // Any listener failure, including a stopped listener during Dispose, ends in
            // asynchronous self-disposal; the repeated Dispose call is ignored.
            this.DisposeAsync();
        }

        /// <summary>
        /// Performs reference cleaning when the peer is disposed.
        /// </summary>
        private void peer_Disposed(object sender, EventArgs e)
        {
            // Removal is skipped during server disposal, because Dispose clears the whole list.
            if (!this.IsDisposing && !this.IsDisposed)
            {                
                lock (connectionsLock)
                {
                    if (connections != null)
                    {
                        connections.Remove((TcpPeer)sender);
                    }
                }
            }
        }   

        /// <summary>
        /// Reroutes read data to instance's observers.
        /// </summary>        
        private void peer_Read(Object sender, byte[] data)
        {
            // Peer data goes through this server's read queue and backlog, so server subscribers
            // see the data of all peers on one Read event.
            if (!this.IsDisposing && !this.IsDisposed)
            {
                this.ProcessData(data, null);
            }
        }

        #endregion

        #region Types

        /// <summary>
        /// Represents an accepted peer instance to communicate with an external client.
        /// </summary>
        public sealed class TcpPeer : TcpIpBase
        {
            #region Lifespan and Destruction

            /// <summary>
            /// Indicates the size of the read data buffer.
            /// </summary>
            private int readBufferSize;

            /// <summary>
            /// Initializes a new TcpPeer instance.
            /// </summary>
            /// <param name="client">a TcpClient.</param>
            /// <param name="readBufferSize">the size of the custom buffer used to retrieve
            /// data.</param>
            internal TcpPeer(TcpClient client, int readBufferSize, int rxBacklogCapacity)
                : base((IPEndPoint)client.Client.RemoteEndPoint)
            {
                this.client = client;
                this.readBufferSize = readBufferSize;
                this.RxBacklogCapacity = rxBacklogCapacity;
            }

            #endregion

            #region Inner Objects                

            /// <summary>
            /// Represents the TcpClient instance used to perform the peer connection.
            /// </summary>
            private TcpClient client;
            /// <summary>
            /// Represents the snooping thread used to retrieve incoming messages.
            /// </summary>
            private Thread listenThread;
            /// <summary>
            /// Represents the heart beat thread to check the connection condition using ICMP packets.
            /// </summary>
            private Thread pingThread;

            #endregion

            #region Public Methods

            /// <summary>
            /// Informs the peer we have acceptened the connection and no further connection
            /// should be processed.
            /// </summary>
            internal void Accepted()
            {
                this.listenThread = new Thread(this.Listen);
                this.listenThread.IsBackground = true;
                this.listenThread.Name = GetType().Name + "_ListenThread_" + listenThread.ManagedThreadId.ToString();
                this.listenThread.Start();

                this.pingThread = new Thread(this.PingRemoteAddress);
                this.pingThread.IsBackground = true;
                this.pingThread.Name = GetType().Name + "_PingThread_" + pingThread.ManagedThreadId.ToString();
                this.pingThread.Start();
            }

            #endregion

            private void PingRemoteAddress()
            {
                var ping = new Ping();
                try
                {
                    if (client != null && client.Client != null && client.Client.RemoteEndPoint != null && client.Client.RemoteEndPoint is IPEndPoint)
                    {
                        var destination = (client.Client.RemoteEndPoint as IPEndPoint).Address;
                        while (true)
                        {
                            try
                            {
                                // Checks the peer address by ICMP every 5 seconds; one failed or
                                // unanswered ping disposes the peer, even when the TCP connection
                                // still works.
                                Thread.Sleep(5000);
                                var pingResponse = ping.Send(destination);
                                if (pingResponse.Status != IPStatus.Success)
                                {
                                    throw new System.IO.IOException("Destination host not found.");
                                }
                            }
                            catch (Exception x)
                            {
                                SyncLogger.LogError(x.Message);
                                DisposeAsync();
                                return;
                            }
                        }
                    }

                    SyncLogger.LogWarn("not possible to ping TcpPeer");
                }
                finally
                {
                    ping.Dispose();
                }
            }   

            /// <summary>
            /// Represents the thread in charge of retrieving incoming messages.
            /// </summary>
            private void Listen()
            {
                byte[] buff = new byte[readBufferSize];
                while (true)
                {
                    try
                    {
                        // The peer stream has no read timeout set here, so this blocks until data
                        // arrives, the peer closes, or the socket is closed.
                        int read = client.GetStream().Read(buff, 0, buff.Length);
                        if (read == 0)
                        {
                            throw new System.IO.IOException("peer closed connection");
                        }

                        byte[] data = new byte[read];
                        Array.Copy(buff, 0, data, 0, data.Length);
                        try
                        {
                            this.ProcessData(data, null);
                        }
                        catch (Exception x)
                        {
                            SyncLogger.LogException(x, String.Format("{0} failure processing received data: {1}", GetType().Name, x.Message));
                        }
                    }
                    catch (ThreadAbortException x)
                    {
                        SyncLogger.LogException(x, String.Format("{0} listener thread aborted", GetType().Name));
                        return;                        
                    }
                    catch (Exception x)
                    {
                        SyncLogger.LogException(x, String.Format("{0} failure in listener: {1}", GetType().Name, x.Message));
                        break;
                    }
                }

                // A closed or broken connection disposes the peer; Disposed then removes it from
                // the server's list.
                this.DisposeAsync();
            }

            private void CloseConnection()
            {
                try
                {
                    if (this.listenThread != null)
                    {
                        // The threads are aborted without joining; this can run on the listener or
                        // ping thread itself through DisposeAsync's pool thread, not directly.
                        this.listenThread.Abort();
                    }
                }
                catch (Exception x)
                {
                    SyncLogger.LogException(x, String.Format("{0} failure aborting listener: {1}", GetType().Name, x.Message));
                }

                try
                {
                    if (this.pingThread != null)
                    {
                        this.pingThread.Abort();
                    }
                }
                catch (Exception x)
                {
                    SyncLogger.LogException(x, String.Format("{0} failure aborting ping mechanism: {1}", GetType().Name, x.Message));
                }

                this.CloseConnection(client);

                this.listenThread = null;
                this.pingThread = null;
                this.client = null;
            }

            /// <summary>
            /// Overrides the base method and writes data to the connected peer.
            /// </summary>            
            protected override void OnWrite(byte[] data)
            {
                this.client.GetStream().Write(data, 0, data.Length);                                
            }

            /// <summary>
            /// Overrides the base method to clean up the instance.
            /// </summary>
            /// <param name="disposing">
            /// true to express that the method is invoked from the implementation of the 
            /// Dispose() method; otherwise; false.
            /// </param>        
            protected override void Dispose(bool disposing)
            {
                this.CloseConnection();
                                
                base.Dispose(disposing);
                
                this.client = null;
                this.listenThread = null;
                this.pingThread = null;
            }

            /// <summary>
            /// Left empty: peers are released through Dispose by the owning server.
            /// </summary>
            public override void CloseAndCleanUp()
            {
            }
        }            

        #endregion
    }
}
