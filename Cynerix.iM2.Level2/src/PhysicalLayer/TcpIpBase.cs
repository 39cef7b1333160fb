/*
 * Base for TCP clients bound to one fixed endpoint. It gives them a full socket teardown and a way
 * to log a repeated failure only once. CloseConnection runs its teardown steps in order and
 * reports problems through LogOnce, which stays silent after the first logged failure until
 * ResetLogOnce is called.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    public abstract class TcpIpBase : PhysicalBase
    {
        #region "Logging"

        protected void ResetLogOnce()
        {
            // Re-arms logging so that the next failure is logged again.
            _logFailure = true;
        }

        /// <summary>
        /// Logs only while _logFailure is true and clears it at once, so a burst of failures
        /// produces a single entry.
        /// </summary>
        protected void LogOnce(string message, Exception exception)
        {
            if (_logFailure)
            {
                _logFailure = false;

                Logging.SyncLogger.LogException(exception, message);
            }
        }
        private bool _logFailure = true;

        #endregion

        #region "Properties"

        public TcpIpBase(IPEndPoint ipEndPoint)
        {
            EndPoint = ipEndPoint;
        }

        public IPEndPoint EndPoint { get; private set; }

        #endregion

        protected void CloseConnection(TcpClient tcpClient)
        {
            if (tcpClient != null)
            {
                RaiseLevel2Log(string.Format("{0}: closing connection", this.GetType().Name));

                Logging.MlgLogger.Instance.WriteLogEntryAssync(string.Format("{0}: closing connection", this.ToString()),
                   Logging.CategorySource.Communication,
                   System.Diagnostics.TraceEventType.Information,
                   Logging.PriorityFilter.Low);

                // Each step has its own try, so a failure does not skip the rest: stream close,
                // shutdown in both directions, Disconnect with socket reuse, socket close, then
                // client close.
                try
                {
                    tcpClient.GetStream().Close();
                }
                catch (Exception ex) { LogOnce("failure closing network stream", ex); }
                try
                {
                    tcpClient.Client.Shutdown(SocketShutdown.Both);
                }
                catch (Exception ex) { LogOnce("failure shutting down socket", ex); }
                try
                {
                    tcpClient.Client.Disconnect(true);
                }
                catch (Exception ex) { LogOnce("failure disconnecting client", ex); }
                try
                {
                    tcpClient.Client.Close();
                }
                catch (Exception ex) { LogOnce("failure closing socket", ex); }
                try
                {
                    tcpClient.Close();
                }
                catch (Exception ex) { LogOnce("failure disposing socket resources", ex); }
            }
        }

        public override string ToString()
        {
            // Falls back to base.ToString when EndPoint is null.
            try
            {
                return string.Format("{0} [IP={1}, Port={2}]",
                    GetType().Name,
                    EndPoint.Address.ToString(),
                    EndPoint.Port);
            }
            catch
            {
                return base.ToString();
            }
        }
    }
}
