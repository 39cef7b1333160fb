/*
 * Opens a TCP connection to one fixed endpoint and, while AutoReconnect is true, keeps
 * re-establishing it from a background thread. The constructor starts a checker thread that calls
 * EnsureConnectionOpen about every 500 ms. A failed attempt reaches Closed listeners through
 * OnClosed. EstablishConnection supplies the connected socket to the base class, and the
 * OnConnectionEstablished override raises Connected once the base class has started reading and
 * sending. Dispose stops the checker thread before the base class closes the connection.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Cynerix.iM2.Logging;
using LogHelper = Cynerix.MultilabGlobal.Clients.InternalClients.LogHelper;

namespace Cynerix.MultilabGlobal.Clients.Classes.IO
{
    public class IpClient : IpConnection
    {
        /// <summary>
        /// Pause after every check cycle, whether the attempt succeeded, failed or was skipped, so
        /// an unreachable peer is retried about twice per second.
        /// </summary>
        private const int RECONNECT_CYCLE_TIME_MSEC = 500;
        private IPEndPoint _endPoint;
        private Thread _connectionChecker;
        /// <summary>
        /// Set from any thread through AutoReconnect and read by the checker thread each cycle,
        /// hence volatile; turning it off stops new attempts but the thread keeps looping.
        /// </summary>
        private volatile bool _autoReconnect;
        /// <summary>
        /// Ends the checker loop, but only after the current cycle's sleep, so the thread can take
        /// up to about 500 ms to notice it.
        /// </summary>
        private volatile bool _disposing;

        public event Action<IpConnection> Connected;

        protected void OnConnected()
        {
            if (Connected != null)
            {
                try
                {
                    Connected(this);
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e,
                        "failure OnConnected", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                }
            }
        }

        public IpClient(IPEndPoint endPoint)
            : this(endPoint, false)
        {
        }

        private int _retries = 1;

        public IpClient(IPEndPoint endPoint, bool autoReconnect)
        {
            if (endPoint == null)
                throw new ArgumentNullException("endPoint");
            _endPoint = endPoint;
            _autoReconnect = autoReconnect;
            // The thread starts even when autoReconnect is false and idles until AutoReconnect is
            // set; being a background thread, it does not keep the process alive.
            _connectionChecker = new Thread(CheckConnection);
            _connectionChecker.IsBackground = true;
            _connectionChecker.Start();
        }

        private void CheckConnection()
        {
            do
            {
                try
                {
                    // EnsureConnectionOpen does nothing when already connected, so a cycle on a
                    // live connection only takes and releases ThisLock.
                    if (_autoReconnect)
                        EnsureConnectionOpen();
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception e)
                {
                    try
                    {
                        // A failed attempt is reported as Closed with its exception even though no
                        // connection was open, so listeners get one notification per failed cycle
                        // while the peer stays unreachable.
                        OnClosed(e);
                    }
                    catch (Exception e2)
                    {
                        LogHelper.LogException(e2,
                                               "failure notifying listeners about failure connecting to peer", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
                    }
                }
                finally
                {
                    Thread.Sleep(RECONNECT_CYCLE_TIME_MSEC);
                }
            } while (!_disposing);
        }

        protected override TcpClient EstablishConnection()
        {
            Debug.Assert(_endPoint != null);
            LogHelper.Log("Establishing connection to " + _endPoint, TraceEventType.Information, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
            TcpClient tcpClient = new TcpClient();
            try
            {
                tcpClient.Connect(_endPoint);
            }
            catch
            {
                // Close the unconnected client so a failed Connect does not leave its socket open;
                // rethrowing lets EnsureConnectionOpen see the failure.
                tcpClient.Close();
                throw;
            }
            // Disables Nagle's algorithm so that small writes go out at once instead of being held
            // back and combined.
            tcpClient.NoDelay = true;
            return tcpClient;
        }

        protected override void OnConnectionEstablished()
        {
            // The base class starts the read thread and send worker first, so Connected handlers
            // can already send; all of this runs while EnsureConnectionOpen holds ThisLock.
            base.OnConnectionEstablished();
            try
            {
                OnConnected();
            }
            catch (Exception e)
            {
                LogHelper.LogException(e,
                                       "failure notifying listeners connection got established", TraceEventType.Error, PriorityFilter.TCPIP | PriorityFilter.TechnicalService);
            }
        }

        protected override void Dispose(bool disposing)
        {
            _disposing = true;
            // Waits up to one second, longer than one 500 ms cycle, for the checker to see
            // _disposing before aborting it.
            if (_connectionChecker != null && !_connectionChecker.Join(1000))
            {
                _connectionChecker.Abort();
            }

            _connectionChecker = null;
            base.Dispose(disposing);
            Connected = null;
            _endPoint = null;
        }

        public void Open()
        {
            // Connects on the caller's thread and throws on failure, unlike the checker thread,
            // which reports failures through Closed.
            EnsureConnectionOpen();
        }

        public IPEndPoint EndPoint
        {
            get { return _endPoint; }
        }

        public bool AutoReconnect
        {
            get { return _autoReconnect; }
            set { _autoReconnect = value; }
        }

    }
}
