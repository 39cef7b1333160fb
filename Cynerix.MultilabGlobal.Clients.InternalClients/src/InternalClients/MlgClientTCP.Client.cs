using System;
using System.Net;

using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.IO;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General;
using System.Diagnostics;
using HIL = Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Enums;


namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public partial class MlgClientTCP : MlgClientLevel2SenderBase
    {
        /// <summary>
        /// Implementation of the TcpClient communication protocol of the Ipstack
        /// </summary>
        private sealed class Client : Connection
        {
            #region Private members
            /// <summary>
            /// Set to null on dispose; Send and IpClient must not be used after that.
            /// </summary>
            private Classes.IO.IpClient _client;
            private string _description;
            #endregion

            #region Class
            /// <summary>
            /// Creates a new instance connecting to the provided endpoint
            /// </summary>
            /// <param name="endpoint">the remote endpoint to connect to</param>
            public Client(IPEndPoint endpoint)
                : base()
            {
                // Checked before anything else so that no socket is created and no event handlers
                // are attached for a missing endpoint.
                if(endpoint == null)
                    throw new ArgumentNullException("endpoint");

                // Stored as text so ToString still works once _client is null after dispose.
                _description = endpoint.ToString();
                // Handlers are attached right after construction so that connect, read, send and
                // close events are all logged.
                _client = new Classes.IO.IpClient(endpoint, true);
                _client.DataRead += OnClientDataRead;
                _client.DataSend += OnClientDataSend;
                _client.Connected += OnClientConnected;
                _client.Closed += OnClientClosed;

                LogHelper.Log("Connection created: " + ToString(), TraceEventType.Information, HIL.PriorityFilter.DebugInt);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                    string.Format("Connection created to server {0}", endpoint.Address.ToString()), ToString()));
            }

            /// <summary>
            /// Creates a new instance based on the configuration provided
            /// </summary>
            /// <param name="configuration">the configuration to use to configure this instance</param>
            public Client(MlgOperationArgumentOutputSettingsTCP configuration)
                : this(configuration.IP)
            {
                // Runs after the socket exists; if validation throws, the client is already
                // created but not disposed.
                AddConfiguration(configuration);
            }
            #endregion

            #region client events
            /// <summary>
            /// Processes when client send completed
            /// </summary>
            /// <param name="connection">the connection</param>
            /// <param name="data">the data sent</param>
            private void OnClientDataSend(IpConnection connection, DataBuffer data, Exception fault)
            {
                // The buffer may be a window into a larger array, so only Length bytes from Offset
                // are copied. Example: Offset 4 and Length 3 copy bytes 4 to 6.
                byte[] buffer = new byte[data.Length];
                Array.Copy(data.Data, data.Offset, buffer, 0, buffer.Length);
                // BitConverter yields "41-42"; with the dashes replaced this becomes "0x 41 42".
                string hexString = "0x " + BitConverter.ToString(buffer).Replace('-', ' ');
                string asciiString = ByteConverter.ExtendedASCIIEncoding.GetString(buffer);

                if (fault == null)
                {
                    LogHelper.Log(ToString() + ": data sent: " + hexString + " -> " + asciiString, TraceEventType.Verbose, HIL.PriorityFilter.DebugInt);

                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                        string.Format("{0}: data sent: {1} -> {2}", ToString(), hexString, asciiString), ToString()));
                }
                else
                {
                    LogHelper.LogException(fault, ToString() + ": failure sending data", TraceEventType.Warning, HIL.PriorityFilter.DebugInt);

                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                        string.Format("{0}: failure sending data", ToString()), ToString()));
                }
            }

            /// <summary>
            /// Processes when client read data
            /// </summary>
            /// <param name="connection">the connection</param>
            /// <param name="data">the data read</param>
            private void OnClientDataRead(IpConnection connection, DataBuffer data)
            {
                ProcessDataRead(connection, data);
            }

            /// <summary>
            /// Processes when connection with server lost
            /// </summary>
            /// <param name="connection">the connection</param>
            /// <param name="fault">the error reason</param>
            private void OnClientClosed(IpConnection connection, Exception fault)
            {
                // This label is always used, even when the peer is known.
                string remoteID = "endpoint unreachable";

                string reason = fault == null ? "connection lost" : fault.Message;

                if (fault == null)
                    LogHelper.Log("Connection closed: " + remoteID, TraceEventType.Information, HIL.PriorityFilter.DebugInt);
                else
                    LogHelper.LogException(fault, "Connection closed: " + remoteID, TraceEventType.Error, HIL.PriorityFilter.DebugInt);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                    string.Format("Connection closed: {0} -> {1}", remoteID, reason), ToString()));
            }

            /// <summary>
            /// Processes when client is connected to the server
            /// </summary>
            /// <param name="connection">The active connection</param>
            private void OnClientConnected(IpConnection connection)
            {
                // RemoteEndPoint can throw once the socket is gone, so the fallback label is used
                // then.
                string remoteID = 
                    Utils.TryFunction(() => connection.Connection.Client.RemoteEndPoint.ToString(), "endpoint unreachable");

                LogHelper.Log("Connection established: " + remoteID, TraceEventType.Information, HIL.PriorityFilter.DebugInt);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                    string.Format("Connection established: {0}", remoteID), ToString()));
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
                // Keeps server-mode settings off a client connection, since ConfigClient matches
                // on endpoint without checking mode.
                if (configuration.Mode != MlgOperationArgumentOutputSettingsTCP.TCPMode.Client)
                    throw new NotSupportedException(configuration.Mode.ToString() + " is not supported for TcpClient");
            }

            /// <summary>
            /// Sends the data in a buffer
            /// </summary>
            /// <param name="buffer">the buffer to send</param>
            /// <returns>the number of byte sent on </returns>
            public override int Send(byte[] buffer)
            {
                // Reports 1 or 0 as success or failure, not as a byte count.
                if (_client.Send(buffer))
                    return 1;
                else
                    return 0;
            }

            /// <summary>
            /// The base clears the configurations first, so input processing stops before the
            /// socket closes.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                try
                {
                    _client.Dispose();
                }
                finally
                {
                    // Cleared even if Dispose throws, so the connection never holds a half-closed
                    // client.
                    _client = null;
                }
            }

            public override string ToString()
            {
                return string.Format("TcpClient [{0}]", _description);
            }
            #endregion

            #region public properties
            public IpClient IpClient
            {
                get { return _client; }
            }
            #endregion
        }
    }
}
