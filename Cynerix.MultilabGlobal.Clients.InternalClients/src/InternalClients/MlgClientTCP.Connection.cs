/*
 * Holds the TCP output settings bound to one link and turns the bytes it receives into executed
 * ASCII input telegrams. Settings are added and removed under a private lock. Each change
 * recomputes a flag that lets received data through only while at least one setting has the ASCII
 * telegram input type. Subclasses report received bytes through ProcessDataRead and supply Send.
 * They also supply ValidateConfiguration, which AddConfiguration calls before storing a setting.
 * Dispose empties the settings and clears the flag before the subclass override releases its
 * socket object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Diagnostics;

using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.IO;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Telegrams.Input;
using Cynerix.MultilabGlobal.Telegrams.Input.TelegramData;
using HIL = Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public partial class MlgClientTCP : MlgClientLevel2SenderBase
    {
        private abstract class Connection : IDisposable
        {
            #region Private members
            /// <summary>
            /// Settings served by this link, guarded by _configurationsLock; set to null in
            /// Dispose(bool), so the instance holds no settings afterwards.
            /// </summary>
            private List<MlgOperationArgumentOutputSettingsTCP> _configurations;
            private object _configurationsLock = new object();
            /// <summary>
            /// Checked by the public Dispose so that a second call does nothing.
            /// </summary>
            private volatile bool _disposed;
            /// <summary>
            /// Read in ProcessDataRead without taking the lock; volatile so that writes made under
            /// the lock are visible to the thread delivering data.
            /// </summary>
            private volatile bool _allowInputProcessing;
            #endregion

            #region Class
            /// <summary>
            /// Initializes instance members 
            /// </summary>
            protected Connection()
            {
                _configurations = new List<MlgOperationArgumentOutputSettingsTCP>();
            }
            #endregion

            #region Protected methods
            /// <summary>
            /// Called by Client and Server from their read events; with a server, data from every
            /// connected peer goes through this same path and the same settings.
            /// </summary>
            protected void ProcessDataRead(IpConnection connection, DataBuffer data)
            {
                // Received data is dropped without any log entry while no stored setting asks for
                // ASCII telegram input, and after Dispose.
                if (_allowInputProcessing == false)
                    return;

                try
                {
                    // The parser gets exactly the received bytes, because the buffer may expose a
                    // slice of a larger array; for Offset 10 and Length 4 the copy holds bytes 10
                    // to 13.
                    byte[] buffer = new byte[data.Length];
                    Array.Copy(data.Data, data.Offset, buffer, 0, buffer.Length);
                    // Built only for the logs; bytes 0x41 and 0x42 give "0x 41 42".
                    string hexString = "0x " + BitConverter.ToString(buffer).Replace('-', ' ');
                    string asciiString = ByteConverter.ExtendedASCIIEncoding.GetString(buffer);

                    LogHelper.Log("data read: " + hexString + " -> " + asciiString, TraceEventType.Verbose, HIL.PriorityFilter.DebugInt);

                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                        string.Format("Data received: {0} -> {1}", hexString, asciiString), ToString()));

                    // Each read is parsed as one whole telegram; parse and execution errors land
                    // in the catch below, which logs them, so they are not passed back to the read
                    // callback.
                    AsciiTelegramInputData inputTelegram = new InputTelegram().Parse(buffer);

                    Level2InputExecutor.ExecuteAsciiInputTelegram(inputTelegram);
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex, "failure processing data read", TraceEventType.Error, HIL.PriorityFilter.DebugInt);

                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                        "Failure processing data received on " + GetType().Name + " -> " + ex.Message, ToString()));
                }
            }

            /// <summary>
            /// Creates a TCP firewall rule named after the port, e.g. port 5000 gives "Port 5000";
            /// a failure is only logged and the caller continues.
            /// </summary>
            protected void AuthorizeFirewallPort(int port)
            {
                try
                {
                    Firewall.CreateUniqueFirewallRule(string.Format("Port {0}", port), port.ToString(), true, "TCP", true);
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex, "failure authorizing port " + port.ToString() + " in the firewall", TraceEventType.Error, 
                        HIL.PriorityFilter.InfoCrit);

                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                        string.Format("Failure authorizing port {0} in the firewall", port), ToString()));
                }
            }

            /// <summary>
            /// Releases all managed resources on dispose
            /// </summary>
            /// <param name="disposing">true if explicit dispose, false in other case</param>
            protected virtual void Dispose(bool disposing)
            {
                // Taken so that clearing cannot interleave with an add or remove that is changing
                // the list or the flag.
                lock (_configurationsLock)
                {
                    // Once the list is gone and the flag is false, ProcessDataRead drops any data
                    // the subclass socket still delivers before the override disposes it.
                    _configurations.Clear();
                    _configurations = null;
                    _allowInputProcessing = false;

                    LogHelper.Log(ToString() + ": configurations cleared", TraceEventType.Information, HIL.PriorityFilter.DebugInt);
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                        string.Format("{0}: configurations cleared", ToString()), ToString()));
                }
            }

            /// <summary>
            /// Updates the allow input processing flag
            /// </summary>
            private void UpdateInputProcessingFlag()
            {
                // True when any stored setting has the AsciiTelegram input type; an empty list
                // gives false. Both callers hold the settings lock.
                _allowInputProcessing = _configurations.Where(element => 
                    element.InputType == TelegramInputType.AsciiTelegram).Count() > 0;
            }
            #endregion

            #region Public methods
            /// <summary>
            /// Adds the specified configuration to this instance
            /// </summary>
            /// <param name="configuration">the configuration to add</param>
            /// <exception cref="ArgumentNullException">if the configuration is null</exception>
            public void AddConfiguration(MlgOperationArgumentOutputSettingsTCP configuration)
            {
                if (configuration == null)
                    throw new ArgumentNullException("configuration");

                // Set inside the lock and read after it, so the log entries are written without
                // holding the lock.
                bool added = false;

                lock (_configurationsLock)
                {
                    // A setting already present (by its Equals) is skipped silently: no
                    // validation, no flag change, no log.
                    if (_configurations.Contains(configuration) == false)
                    {
                        // Runs before Add, so a NotSupportedException from the subclass leaves the
                        // list and flag unchanged and reaches the caller; ConfigPort then reports
                        // Failed.
                        ValidateConfiguration(configuration);
                        _configurations.Add(configuration);
                        UpdateInputProcessingFlag();
                        added = true;
                    }
                }

                if (added)
                {
                    LogHelper.Log(ToString() + ": configuration added for " + configuration.Place.ToString(), TraceEventType.Information, HIL.PriorityFilter.DebugInt);
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                        string.Format("{0}: configuration added for {1}", ToString(), configuration.Place.ToString()), ToString()));
                }
            }

            /// <summary>
            /// Removes the specified configuration from this instance
            /// </summary>
            /// <param name="configuration">the configuration to remove</param>
            public void RemoveConfiguration(MlgOperationArgumentOutputSettingsTCP configuration)
            {
                if(configuration == null)
                    throw new ArgumentNullException("configuration");

                bool removed = false;

                lock (_configurationsLock)
                {
                    // Removing a setting that is not present does nothing and logs nothing.
                    // Removing the last ASCII setting turns input processing off. A link left with
                    // no settings is disposed by the outer client on its next ConfigPort call.
                    if (_configurations.Contains(configuration))
                    {
                        _configurations.Remove(configuration);
                        UpdateInputProcessingFlag();
                        removed = true;
                    }
                }

                if (removed)
                {
                    LogHelper.Log(ToString() + ": configuration removed for " + configuration.Place.ToString(), TraceEventType.Information, HIL.PriorityFilter.DebugInt);
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet,
                        string.Format("{0}: configuration removed for {1}", ToString(), configuration.Place.ToString()), ToString()));
                }
            }

            /// <summary>
            /// Cloases any internal connection and releases any associated resources
            /// </summary>
            public void Dispose()
            {
                // An exception from Dispose(bool) is logged and the instance is still marked
                // disposed, so a failed cleanup is not retried.
                if (_disposed == false)
                {
                    try
                    {
                        Dispose(true);
                    }
                    catch(Exception ex)
                    {
                        LogHelper.LogException(ex, ToString() + ": failure disposing instance", TraceEventType.Error, HIL.PriorityFilter.DebugInt);
                        MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                            string.Format("{0}: failure disposing instance", ToString()), ToString()));
                    }

                    _disposed = true;

                    LogHelper.Log(ToString() + ": disposed", TraceEventType.Information, HIL.PriorityFilter.DebugInt);
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                        string.Format("{0}: disposed", ToString()), ToString()));
                }
            }

            /// <summary>
            /// Sends the provided data to the socket.
            /// </summary>
            /// <param name="buffer">the data buffer to send</param>
            /// <returns>the number of bytes sent successfully</returns>
            public abstract int Send(byte[] buffer);
            #endregion

            #region Protected methods
            /// <summary>
            /// Validates this connection object based on the provided configuration data
            /// </summary>
            /// <param name="configuration">the configuration to validate</param>
            /// <exception cref="NotSupportedException">if the configuration does not match the requirements for this instance</exception>
            protected abstract void ValidateConfiguration(MlgOperationArgumentOutputSettingsTCP configuration);
            #endregion

            #region Public properties
            /// <summary>
            /// Returns a list with the currently add configurations
            /// </summary>
            public MlgOperationArgumentOutputSettingsTCP[] Configurations
            {
                // Returns an array copy, so callers can iterate it while the list changes;
                // ExecuteSend also holds ConfigurationsLock around the read and the iteration.
                get
                {
                    lock (_configurations)
                        return _configurations.ToArray();
                }
            }

            /// <summary>
            /// Gets the object to lock for threading access
            /// </summary>
            public object ConfigurationsLock
            {
                // Exposed so that outer code can keep adds, removes and dispose out while it works
                // through the settings; ExecuteSend takes it after ConnectionsLock, which fixes
                // the lock order.
                get { return _configurationsLock; }
            }
            #endregion
        }
    }
}
