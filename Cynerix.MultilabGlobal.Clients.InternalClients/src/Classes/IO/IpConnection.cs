/*
 * Runs one TCP connection: a dedicated read thread delivers the bytes it receives, a WorkerThread
 * performs writes, and events report each stage. Subclasses supply the socket through
 * EstablishConnection, and EnsureConnectionOpen stores it under ThisLock and calls
 * OnConnectionEstablished, which starts the reader and the send worker. DataRead, DataSending and
 * DataSend handlers run on the thread pool, so they may run concurrently and out of order. A
 * connection ends through the public Close or when the read loop sees the peer close or fail and
 * schedules the private Close. Both paths shut the socket, join the reader, dispose the sender and
 * raise Closed once per connection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using LogHelper = Cynerix.MultilabGlobal.Clients.InternalClients.LogHelper;


namespace Cynerix.MultilabGlobal.Clients.Classes.IO
{
    public abstract class IpConnection : IpDevice
    {
        private Thread _readThread;
        private byte[] _readBuffer;
        /// <summary>
        /// Used when each read thread starts, so a value set through ReadBufferSize takes effect
        /// from the next connection on.
        /// </summary>
        private int _readBufferSize = 65535;
        /// <summary>
        /// Guarded by ThisLock; it becomes true only after EstablishConnection returned a connected
        /// client, and false only in Close.
        /// </summary>
        private bool _connected;
        /// <summary>
        /// Set by the public Close so that the read loop, which fails once the socket is shut, does
        /// not schedule a second close or report the shutdown as a peer failure; the read loop
        /// clears it again.
        /// </summary>
        private volatile bool _closeInitiatedByInstance;
        private WorkerThread _sendThread;
        /// <summary>
        /// Send waits for its work item while holding ThisLock, so this pause adds at least 10 ms
        /// to every successful Send and spaces consecutive writes apart.
        /// </summary>
        private const int _interSendDelayMilliSeconds = 10;
        /// <summary>
        /// A write the peer takes nothing of for this long fails, so Send, which holds ThisLock while it
        /// waits for the write, lets Close and Dispose through to a peer that has stopped reading.
        /// </summary>
        private const int _sendTimeoutMilliSeconds = 5000;
        /// <summary>
        /// Set by EnsureConnectionOpen and set to null by CloseConnection; the read thread and the
        /// send work item use it without taking ThisLock.
        /// </summary>
        protected TcpClient _client;

        /// <summary>
        /// Must return a connected client or throw; a null or unconnected result makes
        /// EnsureConnectionOpen throw IOException and leaves the instance disconnected.
        /// </summary>
        protected abstract TcpClient EstablishConnection();

        public event Action<IpConnection, Exception> Closed;
        public event Action<IpConnection, DataBuffer> DataSending;
        public event Action<IpConnection, DataBuffer, Exception> DataSend;
        public event Action<IpConnection, DataBuffer> DataRead;

        /// <summary>
        /// A listener that throws is only logged, so a faulty handler cannot stop Close, Dispose or
        /// a reconnect loop that calls this.
        /// </summary>
        protected void OnClosed(Exception exception)
        {
            if (Closed != null)
            {
                try
                {
                    Closed(this, exception);
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e, "failure OnClosed", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                }
            }
        }

        protected void OnDataSending(DataBuffer buffer)
        {
            if (DataSending != null)
            {
                try
                {
                    DataSending(this, buffer);
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e,
                                           "failure OnDataSending", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                }
            }
        }

        protected void OnDataSend(DataBuffer buffer, Exception exception)
        {
            if (DataSend != null)
            {
                try
                {
                    DataSend(this, buffer, exception);
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e,
                                           "failure OnDataSend", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                }
            }
        }

        protected void OnDataRead(DataBuffer buffer)
        {
            if (DataRead != null)
            {
                try
                {
                    DataRead(this, buffer);
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e, "failure OnDataRead", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                }
            }
        }

        protected IpConnection()
        {
        }

        private void Read()
        {
            // A single buffer is reused for every read, and each DataRead handler gets a
            // DataBuffer over its own copy of the bytes read.
            _readBuffer = new byte[_readBufferSize];

            while (true)
            {
                try
                {
                    // Blocks until bytes arrive; Read returns 0 only after the peer has closed its
                    // side.
                    int bytesRead = _client.GetStream().Read(_readBuffer, 0, _readBuffer.Length);

                    // The fixed message lets the catch below tell an orderly close by the peer
                    // from a real failure.
                    if (bytesRead == 0)
                        throw new IOException("connection closed");

                    // The copy is needed because the next Read may overwrite _readBuffer before
                    // the queued handler runs.
                    byte[] received = new byte[bytesRead];
                    Array.Copy(_readBuffer, received, bytesRead);

                    // Chunks follow TCP reads, not messages: one message may be split over several
                    // DataRead calls, or several may arrive in one, and pool items may run out of
                    // order.
                    ThreadPool.QueueUserWorkItem(state =>
                        {
                            try
                            {
                                OnDataRead(state as DataBuffer);
                            }
                            catch (Exception e)
                            {
                                LogHelper.LogException(e,
                                    "failure processing data read from peer", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                            }
                        }, new DataBuffer(received, 0, bytesRead));
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception communicationException)
                {
                    // An orderly close by the peer reaches Closed with a null exception, the same
                    // as a local Close; any other failure passes its exception on.
                    if (communicationException is IOException &&
                        communicationException.Message == "connection closed")
                        communicationException = null;
                    // Read and clear the flag together so the next connection starts with it
                    // unset.
                    bool closeInitiatedByInstance = _closeInitiatedByInstance;
                    _closeInitiatedByInstance = false;
                    // Close is queued instead of called here because it joins _readThread, and
                    // that would make this thread wait for itself.
                    if (!closeInitiatedByInstance)
                        ThreadPool.QueueUserWorkItem(_ =>
                            {
                                try
                                {
                                    Close(communicationException);
                                }
                                catch (Exception e)
                                {
                                    LogHelper.LogException(e,
                                        "failure closing the connection", TraceEventType.Warning, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                                }
                            }, null);
                    // Leaving the loop ends the thread, which lets the Join in Close return.
                    break;
                }
            }
        }

        /// <summary>
        /// Only the first call per connection does any work; later calls find _connected false and
        /// return.
        /// </summary>
        private void Close(Exception exception)
        {
            CheckInvariant();

            lock (ThisLock)
            {
                CheckInvariant();

                if (_connected)
                {
                    // Shutting the socket first makes the reader's blocking Read fail, so the Join
                    // below can finish.
                    CloseConnection();
                    //this is done to ensure all pending received data have been processed
                    _readThread.Join();
                    _readThread = null;
                    _connected = false;
                    _sendThread.Dispose();
                    _sendThread = null;
                    try
                    {
                        // Closed handlers run on the closing thread with ThisLock held, so other
                        // threads calling Send, IsConnected or EnsureConnectionOpen wait until the
                        // handlers return.
                        OnClosed(exception);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogException(e,
                            "failure notifying listeners connection got closed", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                    }
                }
            }
        }

        /// <summary>
        /// Each step goes through Try so that a failing step, such as shutting an already closed
        /// socket, is logged and the remaining steps still run.
        /// </summary>
        private void CloseConnection()
        {
            // close client
            Try(() => _client.Client.Shutdown(SocketShutdown.Both), "Socket.Shutdown");
            Try(() => _client.Client.Close(), "Socket.Close");
            Try(() => _client.Close(), "TcpClient.Close");
            _client = null;
        }

        protected void EnsureConnectionOpen()
        {
            CheckInvariant();

            lock (ThisLock)
            {
                // Checked again inside the lock because Dispose may finish while this thread waits
                // for ThisLock; the check before the lock fails fast without taking it.
                CheckInvariant();

                // Does nothing on a live connection, so repeated calls from a reconnect loop are
                // cheap.
                if (!_connected)
                {
                    _client = EstablishConnection();
                    // _connected stays false here, so the next call tries to connect again.
                    if (_client == null || !_client.Connected)
                        throw new IOException("no connection with peer");
                    _connected = true;
                    OnConnectionEstablished();
                }
            }
        }

        protected virtual void OnConnectionEstablished()
        {
            LogHelper.Log("Connection established", TraceEventType.Information, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
            // The read thread starts before the send worker exists, but a close queued by an early
            // read failure needs ThisLock, which EnsureConnectionOpen holds until this method
            // returns, so that close always finds _sendThread set.
            _readThread = new Thread(Read);
            _readThread.IsBackground = true;
            _readThread.Start();
            // A blocking write that cannot finish within this time fails, which lets Send return
            // false instead of waiting forever.
            _client.SendTimeout = _sendTimeoutMilliSeconds;
            _sendThread = new WorkerThread("IpConnection SendThread", TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            _sendThread.EmptyQueueOnDisposal = false;
            _sendThread.Start();
        }

        /// <summary>
        /// Runs inside IpDevice.Dispose's lock. The connection is closed before the handlers are
        /// cleared, so Closed listeners still hear about the close.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                Close();
            }
            catch (Exception e)
            {
                LogHelper.LogException(e, "failure closing connection", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
            }
            Closed = null;
            DataSending = null;
            DataSend = null;
            DataRead = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called under ThisLock before the connection check, so it runs even for a Send that then
        /// throws because there is no connection.
        /// </summary>
        protected virtual void InitializeSendOperation(byte[] buffer, int offset, int length)
        {
        }

        public bool Send(byte[] buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            return Send(buffer, 0, buffer.Length);
        }

        public bool Send(byte[] buffer, int offset, int length)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            // Offset must index into the array and at least one byte must be sent, so an empty
            // array always throws; for example, with a 10-byte buffer, offset 9 and length 1 is
            // accepted while offset 10 is rejected.
            if (offset < 0 || offset > buffer.Length - 1)
                throw new ArgumentOutOfRangeException(
                    "offset >= 0 && offset <= buffer.Length - 1");
            if (length < 1 || length > buffer.Length - offset)
                throw new ArgumentOutOfRangeException(
                    "length >= 1 && length <= buffer.Length - offset");

            CheckInvariant();

            lock (ThisLock)
            {
                CheckInvariant();

                InitializeSendOperation(buffer, offset, length);

                if (!_connected)
                    throw new InvalidOperationException(
                        "Unable to send data, there is no connection to the remote endpoint");

                DataBuffer dataBuffer = new DataBuffer(buffer, offset, length);
                // The work item returns true after a completed write and false after a failed one,
                // and Send returns the value QueueUserWorkItemSynced hands back.
                return _sendThread.QueueUserWorkItemSynced(o =>
                    {
                        DataBuffer data = (DataBuffer)o;
                        // Queued and not awaited, so DataSending may run after the write or even
                        // after DataSend.
                        ThreadPool.QueueUserWorkItem((_) =>
                            {
                                try
                                {
                                    OnDataSending(data);
                                }
                                catch (Exception e)
                                {
                                    LogHelper.LogException(e,
                                                           "failure notifying listeners about data about to send", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                                }
                            }, null);
                        try
                        {
                            // Writes the caller's array directly, and the DataBuffer handed to
                            // listeners shares that array, so handlers see any later change the
                            // caller makes to it.
                            _client.GetStream().Write(buffer, offset, length);
                            Thread.Sleep(_interSendDelayMilliSeconds);
                            ThreadPool.QueueUserWorkItem((_) =>
                                {
                                    try
                                    {
                                        OnDataSend(data, null);
                                    }
                                    catch (Exception e)
                                    {
                                        LogHelper.LogException(e,
                                                               "failure notifying listeners about data having sent", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                                    }
                                }, null);
                            return true;
                        }
                        catch (Exception writeException)
                        {
                            // After a timed out write the stream may hold part of the buffer, so it is shut
                            // down and the read loop closes the connection as for any other peer failure.
                            Try(() => _client?.Client.Shutdown(SocketShutdown.Both), "Socket.Shutdown");
                            // Listeners get the write failure here; Closed follows separately,
                            // once the read loop sees the socket shut.
                            ThreadPool.QueueUserWorkItem((_) =>
                                {
                                    try
                                    {
                                        OnDataSend(data, writeException);
                                    }
                                    catch (Exception e)
                                    {
                                        LogHelper.LogException(e,
                                                               "failure notifying listeners about exception when sending data", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                                    }
                                }, null);
                            return false;
                        }
                    }, dataBuffer);
            }
        }

        public void Close()
        {
            // The flag is set before the close so that the read loop, whose Read fails when the
            // socket closes, does not queue a second close.
            _closeInitiatedByInstance = true;
            Close(null);
        }

        public int ReadBufferSize
        {
            get { return _readBufferSize; }
            set
            {
                CheckInvariant();

                if (value <= 0)
                    throw new ArgumentOutOfRangeException("ReadBufferSize > 0");

                lock (ThisLock)
                {
                    CheckInvariant();

                    _readBufferSize = value;
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                CheckInvariant();

                lock (ThisLock)
                {
                    CheckInvariant();

                    return _connected;
                }
            }
        }

        /// <summary>
        /// Returns null when no connection is open; the lock only covers reading the reference, and
        /// the client can be closed right after it is returned.
        /// </summary>
        public TcpClient Connection
        {
            get
            {
                CheckInvariant();

                lock (ThisLock)
                {
                    CheckInvariant();
                    return _client;
                }
            }
        }
    }
}
