using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Cynerix.iM2.General.Extensions;
using Cynerix.iM2.General.Tasks;
using Cynerix.iM2.Logging;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    /// <summary>
    /// Indicates a Tcp/Ip based implementation for client positions.
    /// </summary>
    public class TcpIpDuplexClient : TcpIpBase
    {
        readonly int _networkStreamReadTimeout;
        #region Inner Objects                

        /// <summary>
        /// Overrides the base object by adding guard capabilities used to inform when 
        /// writing operations can proceed after a lost connection, or established
        /// connection after a watchdog attempt.
        /// </summary>
        private ManualResetEventSlim Guard;

        /// <summary>
        /// Indicates the client instance involved in duplex messaging.
        /// </summary>
        private TcpClient client;
        /// <summary>
        /// Indicates the thread to listen for incoming messages.
        /// </summary>
        private Thread listenThread;

        #endregion

        #region Lifespan and Destruction

        /// <summary>
        /// Initializes a new instance of TcpIpDuplexClient.
        /// </summary>        
        /// <param name="endPoint">the remoting IP address endpoint.</param>
        /// <param name="connectionTimeout">the timeout to establish a connection.</param>
        /// <param name="readBufferSize">indicates the size of the custom buffer
        /// used to store incoming messages.</param>
        public TcpIpDuplexClient(IPEndPoint endPoint, TimeSpan connectionTimeout, int readBufferSize, int networkStreamReadTimeout = -1)
            : base(endPoint)
        {
            // A value of -1 keeps the stream's infinite read timeout; a positive timeout makes
            // Read throw an IOException, which the listener treats as a lost connection and
            // reconnects.
            _networkStreamReadTimeout = networkStreamReadTimeout;
            this.ReconnectDelay = TimeSpan.FromMilliseconds(100.0);

            this.ConnectionTimeout = connectionTimeout;
            this.ReadBufferSize = readBufferSize;
            this.DiscardBuffersOnConnectionLoss = false;

            // Connecting starts in the constructor on a pool thread, so the instance is usually
            // not connected yet when the constructor returns.
            this.Watchdog();
        }

        #endregion

        #region Class Properties

        /// <summary>
        /// Indicates the last retrieved connection status.
        /// </summary>
        private volatile bool connected;

        /// <summary>
        /// Indicates the custom timeout value to establish a connection with a peer.
        /// </summary>
        public TimeSpan ConnectionTimeout
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a custom time to wait in which, after a connection loss or connection retry failure, the instance
        /// will attempt to connection to the configured remote addess endpoint. Default is 100 miliseconds.
        /// </summary>
        public TimeSpan ReconnectDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates the size of the custom buffer used to store incoming messages through
        /// the duplex channel.
        /// </summary>
        public int ReadBufferSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether outbound and inbound buffers should be aborted in case of connection loss.
        /// Default is false.
        /// </summary>
        public bool DiscardBuffersOnConnectionLoss
        {
            get;
            set;
        }

        #endregion     

        #region Properties

        private volatile bool firstConnectionAttempt = true;

        /// <summary>
        /// Gets a value indicating whether the instance is connected to the remote address.
        /// </summary>
        public bool Connected
        {
            get
            {
                return this.connected;
            }

            // ConnectionStatusChanged is raised only on a real change, on whichever thread changes
            // the value: the watchdog or a caller of CloseConnection.
            set
            {
                if (this.connected != value)
                {
                    this.connected = value;

                    if (value)
                    {                        
                        this.ResetLogOnce();
                    }

                    var h = this.ConnectionStatusChanged;
                    if (h != null)
                    {
                        h(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the diagnostical name including host and port.
        /// </summary>
        private string GetDiagnosticalName()
        {
            try
            {
                return GetType().Name + " on " + EndPoint.Address.ToString() + ":" + EndPoint.Port.ToString();
            }
            catch
            {
                return GetType().Name;
            }
        }

        /// <summary>
        /// Writes a diagnostical message
        /// </summary>
        private void LogDiagnostics(string msg)
        {
            SyncLogger.LogCategory(CategorySource.Physical, String.Format("{0}: {1}", GetDiagnosticalName(), msg));
        }

        /// <summary>
        /// Resets the write thread and the read thread when buffers are to be discarded on connection loss.
        /// </summary>
        private void CheckBuffers()
        {
            // Recreating both consumers discards any pending outbound and inbound items from the
            // previous connection.
            if (DiscardBuffersOnConnectionLoss)
            {
                lock (ThisLock)
                {
                    LogDiagnostics("Discard buffers on connection loss");
                    this.writeThread.Abort();
                    this.readThread.Abort();
                    this.writeThread = new Consumer();
                    this.readThread = new Consumer();
                }
            }
        }

        /// <summary>
        /// Gets an event that is raised when the connection status has changed.
        /// </summary>
        public event EventHandler ConnectionStatusChanged;

        #endregion

        #region Messaging

        /// <summary>
        /// Starts a watchdog thread in charge of guaranteeing a connection with
        /// the server.
        /// </summary>
        private void Watchdog()
        {
            LogDiagnostics("Watchdog entered");
            // Resetting the guard makes writes through Client block for up to ConnectionTimeout
            // until the watchdog reconnects.
            if (this.Guard != null)
            {
                LogDiagnostics("TX Guard ON");
                this.Guard.Reset();
            }

            ThreadPool.QueueUserWorkItem(unused =>
            {
                try
                {
                    this.CloseConnection();

                    while (!IsDisposing && ! IsDisposed)
                    {
                        // Only the first failed attempt is written to the exception log, so
                        // retrying against an absent peer does not flood the log; every failure
                        // still raises a Level2 message.
                        bool logException = this.firstConnectionAttempt;
                        try
                        {                            
                            if (this.firstConnectionAttempt)
                            {
                                this.firstConnectionAttempt = false;
                            }
                            else
                            {
                                Thread.Sleep((int)this.ReconnectDelay.TotalMilliseconds);
                            }

                            this.CheckBuffers();

                            LogDiagnostics("attempting to connect");
                            this.client = new TcpClient();
                            // Connect blocks with the socket default timeout; ConnectionTimeout
                            // does not bound this call, it only bounds waits on the guard.
                            this.client.Connect(this.EndPoint);
                            this.Connected = true;
                            LogDiagnostics("socket connection established");

                            // A new listener thread is started for each connection; when it ends,
                            // it calls Watchdog again, which closes this connection and retries.
                            this.listenThread = new Thread(this.Listen);
                            this.listenThread.IsBackground = true;
                            this.listenThread.Name = GetType().Name + "_ListenThread_" + listenThread.ManagedThreadId.ToString();
                            this.listenThread.Start();                            
                            break;
                        }
                        catch (Exception x)
                        {
                            this.CloseConnection();
                            if (logException)
                            {
                                SyncLogger.LogException(x, GetType().Name + " watchdog failure");
                            }
                            RaiseLevel2Log(String.Format("{0}: watchdog failure", GetType().Name));
                        }
                    }                    

                    // The guard is released only when a connection succeeded; if disposal ended
                    // the loop, the guard stays closed.
                    if (! IsDisposing && ! IsDisposed && this.Guard != null)
                    {                        
                        LogDiagnostics("TX Guard OFF");
                        this.Guard.Set();
                    }
                }
                catch (Exception x)
                {
                    LogOnce("failure in watchdog", x);
                }
            });
        }

        /// <summary>
        /// Attempts to abort the connection in the duplex channel. This method closes the underlying
        /// socket causing the remote evnt "Disconnected" to be raised in peer.
        /// </summary>
        public void Abort()
        {
            try
            {
                if (this.client != null)
                {
                    Socket sock = null;
                    // Closing the socket makes the listener's Read fail, which takes the normal
                    // reconnect path through Watchdog.
                    MlgLogger.Instance.WriteLogEntryAssync(String.Format("{0}: aborting connection", ToString()), CategorySource.Physical, System.Diagnostics.TraceEventType.Information, PriorityFilter.High);
                    try
                    {                        
                        sock = this.client.Client;
                    }
                    catch
                    {
                        sock = null;
                    }
                    if (sock != null)
                    {
                        sock.Close();
                        LogDiagnostics("socket connection aborted");
                    }
                }
            }
            catch (Exception x)
            {
                LogOnce("failure aborting socket", x);
            }
        }

        /// <summary>
        /// Attemps to close the connection with the server.
        /// </summary>        
        private void CloseConnection()
        {
            this.CloseConnection(client);
            
            try
            {
                // Join(1) lets a listener that is already ending finish before falling back to
                // Abort; when the listener itself calls Watchdog, this code runs on a pool thread,
                // not on the listener.
                if (this.listenThread != null && ! this.listenThread.Join(1))
                {
                    this.listenThread.Abort();
                }
            }
            catch (Exception x)
            {
                LogOnce("failure aborting listener", x);
            }
            // Goes through the private setter; the getter would block on the guard.
            this.Client = null;
            this.listenThread = null;            
            this.Connected = false;
        }          

        /// <summary>
        /// Represents the backdoor thread to attemp to retrieve incoming messages.
        /// </summary>
        private void Listen()
        {
            byte[] buff = new byte[this.ReadBufferSize];
            
            while (true)
            {
                try
                {
                    // Reads this.client directly rather than Client so the listener never waits on
                    // the guard; the field is null after close, and the resulting exception also
                    // ends the loop.
                    NetworkStream stream = this.client.GetStream();
                    stream.ReadTimeout = _networkStreamReadTimeout;
                    int read = stream.Read(buff, 0, buff.Length);
                    // A zero-byte read means the peer closed the connection in an orderly way;
                    // raising IOException turns that into the same reconnect path as a socket
                    // error.
                    if (read == 0)
                    {
                        throw new System.IO.IOException("peer closed connection");
                    }

                    // Only the bytes actually read are copied, because buff is reused for the next
                    // Read while the read thread handles this array.
                    byte[] data = new byte[read];
                    Array.Copy(buff, 0, data, 0, data.Length);
                    try
                    {
                        this.ProcessData(data, null);
                    }
                    catch (Exception x)
                    {
                        SyncLogger.LogException(x, GetType().Name + " failure processing received data");
                        // ProcessData throws ObjectDisposedException only once the instance is
                        // disposed; returning skips Watchdog, so there is no reconnect during
                        // shutdown.
                        if (x is ObjectDisposedException)
                        {
                            // in such cases, the instance is closing as part of a shutdown.
                            return;
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // at this point, the underlying TcpClient is already disposed by the instance
                    // client responsible to call this object's Dispose method.
                    LogDiagnostics("listener thread aborted");
                    return;
                }
                catch (Exception x)
                {
                    // IOException and InvalidOperationException are expected on disconnection and
                    // are not logged; any other failure is logged, and both paths reconnect.
                    if (x is System.IO.IOException || x is System.InvalidOperationException)
                    {
                        // try to reestablish connection to the same peer
                        break;
                    }

                    SyncLogger.LogException(x, GetType().Name + "failure in listener");
                    RaiseLevel2Log(String.Format("{0}: failure in listener", GetType().Name));
                    break;
                }
            }

            this.Watchdog();
        }

        /// <summary>
        /// Gets a TcpClient in case the underlying guard let
        /// the thread go throgh, otherwise throws an exception.
        /// </summary>
        /// <exception cref="ObjectDisposedException">the instance state is disposed.</exception>
        /// <exception cref="TimeoutException">client connection timed out.</exception>
        /// <exception cref="InvalidOperationException">no connection with the remote endpoint is established.</exception>
        protected TcpClient Client
        {
            get
            {
                if (this.Guard == null)
                {
                    throw new ObjectDisposedException(GetType().Name + " disposed");
                }

                // Blocks writers until the watchdog opens the guard; a TimeoutException here is
                // caught by the Write or Send wrapper.
                if (!this.Guard.Wait(this.ConnectionTimeout))
                {
                    throw new TimeoutException("connection with the peer timed out");
                }

                if (this.client == null)
                {
                    throw new InvalidOperationException("no connection with the peer is established");
                }

                return this.client;
            }
            private set
            {
                this.client = value;
            }
        }

        /// <summary>
        /// Sends data to the remote connected peer.
        /// </summary>
        /// <param name="data"></param>        
        protected override void OnWrite(byte[] data)
        {
            string hex = "0x " + BitConverter.ToString(data).Replace('-', ' ');

            RaiseLevel2Log(String.Format("{0}: sending data: {1}", GetType().Name, hex));
            // The guard is waited on once per write; with the default settings, writes queued
            // during a disconnection wait and are sent after reconnection.
            this.Client.GetStream().Write(data, 0, data.Length);
            RaiseLevel2Log(String.Format("{0}: data sent: {1}", GetType().Name, hex));
        }

        #endregion

        #region Object Housekeeping

        /// <summary>
        /// Overrides the base method to initialize inner objects.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            this.Guard = new ManualResetEventSlim(false);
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
            // The connection is closed before base disposal, so the listener is stopped before the
            // consumers and backlog are torn down.
            this.CloseConnection();
            base.Dispose(disposing);

            this.listenThread = null;
            this.Guard = null;
            this.client = null;
            this.ConnectionStatusChanged = null;
        }

        public override void CloseAndCleanUp()
        {
            this.Dispose();
        }

        #endregion
    }
}
