/*
 * Runs a TCP listener on the port of a configured endpoint and serves every peer that connects to
 * it. The constructor opens the firewall for the port, creates the listener and subscribes to new
 * connections. Each accepted peer then gets read, send and close handlers, and its received bytes
 * go to the shared ProcessDataRead of the base class. Send broadcasts one buffer to all peers, and
 * only settings in server mode are accepted.
 */
using System;
using System.Text;

using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.IO;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.Diagnostics;
using Cynerix.MultilabGlobal.Service.General.Argument;
using HIL = Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public partial class MlgClientTCP : MlgClientLevel2SenderBase
    {
        private sealed class Server : Connection
        {
            #region Private members
            private Classes.IO.IpListener _listener;
            private string _description;
            #endregion

            #region Class
            /// <summary>
            /// Creates a new instance listening on the port of the provided endpoint
            /// </summary>
            /// <param name="endpoint">the endpoint whose port is listened on</param>
            public Server(System.Net.IPEndPoint endpoint)
                : base()
            {
                if (endpoint == null)
                    throw new ArgumentNullException("endpoint");

                int port = endpoint.Port;

                // Done before the listener exists; a firewall failure is logged by the base class
                // and construction continues.
                AuthorizeFirewallPort(port);

                // The address part of the endpoint plays no role, so port 5000 gives the
                // description "*:5000" and ToString returns "TcpServer [*:5000]".
                _description = "*:" + port.ToString();
                _listener = new Classes.IO.IpListener(port, true);
                // Only new connections are handled here; the handlers for each peer are wired in
                // OnListenerConnectionEstablished.
                _listener.ConnectionEstablished += OnListenerConnectionEstablished;

                LogHelper.Log("Connection created: " + ToString(), TraceEventType.Information, HIL.PriorityFilter.DebugInt);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                    string.Format("Connection created: {0}", ToString()), ToString()));
            }

            /// <summary>
            /// Creates a new instance based on the configuration provided
            /// </summary>
            /// <param name="configuration">the configuration to use to configure this instance</param>
            public Server(MlgOperationArgumentOutputSettingsTCP configuration)
                : this(configuration.IP)
            {
                // Runs after the listener is created; the mode check inside AddConfiguration
                // throws NotSupportedException for a client-mode setting.
                AddConfiguration(configuration);
            }
            #endregion

            #region listener events handling
            /// <summary>
            /// A new connection was established on the listener
            /// </summary>
            private void OnListenerConnectionEstablished(IpListener listener, IpPeer connection)
            {
                // Handlers are attached per peer, so every connected peer reports into this one
                // instance and is treated under the same settings.
                connection.DataRead += OnConnectionDataRead;
                connection.DataSend += OnConnectionDataSend;
                connection.Closed += OnConnectionClosed;

                string cID = Utils.TryFunction(() => connection.Connection.Client.RemoteEndPoint.ToString(), "endpoint unreachable");

                LogHelper.Log("Connection established: " + cID, TraceEventType.Information, HIL.PriorityFilter.DebugInt);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                    string.Format("Connection established: {0}", cID), ToString()));
            }

            /// <summary>
            /// Closes the connection
            /// </summary>
            private void OnConnectionClosed(IpConnection connection, Exception fault)
            {
                string peer = Utils.TryFunction(() => connection.Connection.Client.RemoteEndPoint.ToString(), "endpoint unreachable");

                // A null fault is logged as an information entry with "connection lost" as the
                // reason; a fault is logged as an error with its message as the reason.
                string reason = fault == null ? "connection lost" : fault.Message;

                if (fault == null)
                    LogHelper.Log("Connection closed: " + peer, TraceEventType.Information, HIL.PriorityFilter.DebugInt);
                else
                    LogHelper.LogException(fault, "Connection closed: " + peer, TraceEventType.Error, HIL.PriorityFilter.DebugInt);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                    string.Format("Connection closed: {0} -> {1}", peer, reason), ToString()));
            }

            /// <summary>
            /// Logs the values sent
            /// </summary>
            private void OnConnectionDataSend(IpConnection connection, DataBuffer data, Exception fault)
            {
                string peer = null;

                // The peer text becomes "<remote connection>" whenever Utils.TryAction returns
                // false.
                if (!Utils.TryAction(() => peer = (connection as IpPeer).Connection.Client.RemoteEndPoint.ToString()))
                {
                    peer = "<remote connection>";
                }

                // Only the Length bytes from Offset are copied, so the log shows exactly what was
                // sent.
                byte[] buffer = new byte[data.Length];
                Array.Copy(data.Data, data.Offset, buffer, 0, buffer.Length);
                string hexString = "0x " + BitConverter.ToString(buffer).Replace('-', ' ');
                string asciiString = ByteConverter.ExtendedASCIIEncoding.GetString(buffer);

                // A send fault is logged as a warning, and nothing is retried here.
                if (fault == null)
                {
                    LogHelper.Log(ToString() + ": data sent to " + peer + ": " + hexString + " -> " + asciiString, TraceEventType.Verbose, HIL.PriorityFilter.DebugInt);

                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                        string.Format("{0}:data sent to {1}: {2} -> {3}", ToString(), peer, hexString, asciiString), ToString()));
                }
                else
                {
                    LogHelper.LogException(fault, ToString() + ": failure sending data to " + peer, TraceEventType.Warning, HIL.PriorityFilter.DebugInt);

                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet,
                        string.Format("{0}: failure sending data to {1}", ToString(), peer), ToString()));
                }
            }

            /// <summary>
            /// Processes the data reads
            /// </summary>
            private void OnConnectionDataRead(IpConnection connection, DataBuffer data)
            {
                // Same path as for a client: bytes are ignored unless a stored setting enables
                // ASCII input.
                ProcessDataRead(connection, data);
            }
            #endregion

            #region Overrides
            /// <summary>
            /// Valides this connection object based on the provided configuration data
            /// </summary>
            /// <param name="configuration">the configuration to validate</param>
            /// <exception cref="NotSupportedException">if the configuration does not match the requirements for this instance</exception>
            protected override void ValidateConfiguration(MlgOperationArgumentOutputSettingsTCP configuration)
            {
                // A client-mode setting is refused here, before AddConfiguration stores it.
                if (configuration.Mode != MlgOperationArgumentOutputSettingsTCP.TCPMode.Server)
                    throw new NotSupportedException(configuration.Mode.ToString() + " is not supported for TcpServer");
            }

            /// <summary>
            /// Sends the data in a buffer
            /// </summary>
            /// <param name="buffer">the buffer to send</param>
            /// <returns>the number of byte sent on </returns>
            public override int Send(byte[] buffer)
            {
                // Sends the buffer to the connected peers through BroadCastAsync and returns the
                // count that method reports.
                return _listener.BroadCastAsync(buffer);
            }

            protected override void Dispose(bool disposing)
            {
                // The base runs first, so input processing stops and the settings are cleared
                // before the listener is disposed.
                base.Dispose(disposing);

                try
                {
                    _listener.Dispose();
                }
                finally
                {
                    // The field is set to null even when the listener's Dispose throws; that
                    // exception still reaches Connection.Dispose, which logs it.
                    _listener = null;
                }
            }

            public override string ToString()
            {
                return string.Format("TcpServer [{0}]", _description);
            }
            #endregion

            #region public properties
            /// <summary>
            /// Read by ConfigServer to match a new setting against an existing listener by port.
            /// </summary>
            public IpListener IpListener
            {
                get { return _listener; }
            }
            #endregion
        }
    }
}
