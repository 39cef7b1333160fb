/*
 * Sends telegrams over TCP through client and server links built from output settings: one client
 * link per remote endpoint and one server link per local port. ConfigPort first disposes links
 * that no longer hold any settings, then adds the new setting to a matching link or creates one.
 * ExecuteSend walks the links and their settings, picks those matching the request, builds the
 * telegram bytes and queues each send on the thread pool for SendAsync. StopAll disposes every
 * link. Locks are taken as ConnectionsLock first, then a link's ConfigurationsLock.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;

using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.IO;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Input;
using System.Runtime.Remoting.Messaging;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Telegrams;
using Telegram = Cynerix.MultilabGlobal.Telegrams.Telegram;
using HIL = Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public partial class MlgClientTCP : MlgClientLevel2SenderBase
    {
        /// <summary>
        /// Client and Server links; after construction it is changed only while ConnectionsLock is
        /// held.
        /// </summary>
        private List<Connection> _connections;
        private object _connectionsLock = new object();

        #region class
        /// <summary>
        /// Creates a new tcp IP stack instance based on the current configuration of 
        /// the machines telegram system
        /// </summary>
        public MlgClientTCP()
            : base()
        {
            _connections = new List<Connection>();

            LogHelper.Log(GetType().Name + " instance created", TraceEventType.Information, HIL.PriorityFilter.DebugInt);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Deserialize the provided telegram string into a byte[]. Null will be returned
        /// if the data place sent does not match the one in the telegram string
        /// </summary>
        /// <param name="telegramString">the telegram string to deserialize</param>
        /// <param name="data">the data place to generate the telegram</param>
        /// <returns>byte[] with telegram data or null if the place does not expect data</returns>
        private byte[] DeserializeTelegram(string telegramString, TelegramDataPlace data)
        {
            // Every failure, including an unparsable string or a telegram that yields no bytes for
            // this data, becomes a logged null result, so callers only test for null.
            try
            {
                Telegram telegram = Telegram.Deserialize(telegramString);

                if (telegram == null)
                    throw new FormatException("telegramString could not be deserialized");

                // Fills the telegram with the data of one place; a null result is treated like a
                // failed parse.
                byte[] telegramBytes = telegram.GetBytes(data);

                if (telegramBytes == null)
                    throw new FormatException("telegram is empty");

                return telegramBytes;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, GetType().Name + ": failure deserializing telegram: " + telegramString, TraceEventType.Error, 
                    HIL.PriorityFilter.InfoCrit);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet,
                    string.Format("Failure deserializing telegram: {0} -> {1}", (telegramString ?? "<empty>"), ex.Message)));

                return null;
            }
        }

        /// <summary>
        /// Configures a new connection to act as tcp/ip client
        /// </summary>
        /// <param name="configuration">the configuration to add</param>
        private void ConfigClient(MlgOperationArgumentOutputSettingsTCP configuration)
        {
            // A client link matches only when both the port and the address of its endpoint equal
            // the setting's, so the same port on two different addresses gives two links.
            List<Connection> list = _connections.FindAll(c =>
                c is Client && 
                ((Client)c).IpClient.EndPoint.Port == configuration.IP.Port &&
                ((Client)c).IpClient.EndPoint.Address.Equals(configuration.IP.Address));

            // With no match, a new link is created, and its constructor builds the IpClient and
            // stores this setting; otherwise the setting is added to every match.
            if (list.Count == 0)
            {
                _connections.Add(new Client(configuration));
                return;
            }

            list.ForEach(match => match.AddConfiguration(configuration));
        }

        /// <summary>
        /// Configures a new connection to act as tcp/ip server
        /// </summary>
        /// <param name="configuration">the configuration to add</param>
        private void ConfigServer(MlgOperationArgumentOutputSettingsTCP configuration)
        {
            // Servers match on port alone, so settings that share a port but name different
            // addresses share one listener.
            List<Connection> list = _connections.FindAll(c =>
                c is Server &&
                ((Server)c).IpListener.Port == configuration.IP.Port);

            if (list.Count == 0)
            {
                _connections.Add(new Server(configuration));
                return;
            }

            list.ForEach(match => match.AddConfiguration(configuration));
        }

        /// <summary>
        /// removes the empty old configurations from previous setups
        /// </summary>
        /// <param name="configuration">the configuration to add</param>
        private void PrepareForNewConfig(MlgOperationArgumentOutputSettingsTCP configuration)
        {
            // FindAll returns a separate list, so removing entries from _connections inside
            // ForEach does not disturb the enumeration.
            _connections.FindAll(connection => connection.Configurations.Length == 0).ForEach(connection =>
            {
                connection.Dispose();
                _connections.Remove(connection);
            });
        }
        #endregion

        #region Interface implementation 
        /// <summary>
        /// This method should be called for any type of telegram expected to be send by this communication client. 
        /// The decision whether or not to actually send this telegram is done by ShouldSend.
        /// </summary>
        /// <param name="outSet">the configuration information</param>
        /// <returns>returns the configuration status</returns>
        public override ActionResult ConfigPort(MlgOperationArgumentOutputSettings outSet)
        {
            // Settings of other transport types yield NotApplicable without any logging.
            MlgOperationArgumentOutputSettingsTCP configuration = outSet as MlgOperationArgumentOutputSettingsTCP;

            if (configuration == null)
                return ActionResult.NotApplicable;

            string ipValue = configuration.IP.ToString();

            try
            {
                LogHelper.Log(GetType().Name + ": configuring " + ipValue, TraceEventType.Information, HIL.PriorityFilter.DebugInt);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                    "Starting ethernet communication: " + ipValue, ipValue));

                // Cleanup and add run under the same lock as ExecuteSend, so a send cannot see a
                // link that is disposed but still listed.
                lock (ConnectionsLock)
                {
                    PrepareForNewConfig(configuration);

                    // An unrecognised mode configures nothing but still returns Done; exceptions
                    // from creating a link or from the mode check end in Failed.
                    switch (configuration.Mode)
                    {
                        case MlgOperationArgumentOutputSettingsTCP.TCPMode.Client:
                            ConfigClient(configuration);
                            break;
                        case MlgOperationArgumentOutputSettingsTCP.TCPMode.Server:
                            ConfigServer(configuration);
                            break;
                        default:
                            break;
                    }
                }

                return ActionResult.Done;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, GetType().Name + ": failure configuring endpoint", TraceEventType.Error, HIL.PriorityFilter.DebugInt);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                    string.Format("Failure configuring port on {0} -> {1}", GetType().Name, ex.Message), ipValue));

                return ActionResult.Failed;
            }
        }

        /// <summary>
        /// Holds ConnectionsLock and each link's ConfigurationsLock only while choosing settings
        /// and queuing work items; the bytes are written later on pool threads.
        /// </summary>
        protected override ActionResult ExecuteSend(Places place, TelegramData data,
                CommunicationType requestedCommunicationType, string requestedTelegramString = null, ExpandoObject AdditionalData = null)
        {
            lock (ConnectionsLock)
            {
                // Iterates a copy of the list so that the loop is not tied to the live collection.
                _connections.ToList().ForEach(connection => 
                {
                    // An exception while testing a setting, such as a missing AdditionalData
                    // member in the dynamic lookups below, ends the work for this link only; the
                    // other links are still served.
                    try
                    {
                        lock (connection.ConfigurationsLock)
                        {
                            connection.Configurations.ToList().ForEach(config =>
                            {
                                // A setting is chosen in one of two ways. An Ethernet request with
                                // AdditionalData must name exactly its address, port, mode and
                                // place; for example, a request for port 4000 only hits settings
                                // on port 4000. An Unknown request leaves the choice to
                                // ShouldSend. Any other communication type selects nothing, yet
                                // the method still returns Done.
                                if (requestedCommunicationType == CommunicationType.Ethernet && AdditionalData != null &&
                                ((long)((dynamic)AdditionalData).IPAddress == config.IP.Address.Address && (int)((dynamic)AdditionalData).Port == config.IP.Port
                                    && (MlgOperationArgumentOutputSettingsTCP.TCPMode)((dynamic)AdditionalData).Mode == config.Mode && place == config.Place) ||
                                    (requestedCommunicationType == CommunicationType.Unknown && ShouldSend(place, config, data, requestedCommunicationType)))
                                {
                                    try
                                    {
                                        string telegramString = null;

                                        // An explicit telegram string wins; otherwise the one
                                        // stored in the setting for this place and the data's
                                        // TelegramAppType is used, and telegramString keeps null
                                        // if that lookup fails.
                                        if (!string.IsNullOrEmpty(requestedTelegramString))
                                        {
                                            telegramString = requestedTelegramString;
                                        }
                                        else
                                        {
                                            Utils.TryAction(() => telegramString = config.Telegrams[place][data[place].TelegramAppType]);
                                        }

                                        byte[] bytes = null;

                                        // With no telegram string, or when deserialization fails,
                                        // bytes stays null; the work item is still queued and
                                        // SendAsync skips it.
                                        if (!string.IsNullOrEmpty(telegramString))
                                            bytes = DeserializeTelegram(telegramString, data[place]);

                                        Tuple<Connection, MlgOperationArgumentOutputSettingsTCP, byte[]> state = 
                                            new Tuple<Connection, MlgOperationArgumentOutputSettingsTCP, byte[]>(connection, config, bytes);

                                        // Each matching setting queues its own item, so a link
                                        // with two matching settings sends twice; the caller gets
                                        // Done before any bytes are sent.
                                        ThreadPool.QueueUserWorkItem(SendAsync, state);
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.LogException(ex, GetType().Name + ": failure preparing data to sent", TraceEventType.Error, 
                                            HIL.PriorityFilter.DebugInt);

                                        string cID = Utils.TryFunction(() => connection.ToString(), "endpoint unreachable");

                                        MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                                            string.Format("Failure preparing data to sent: {0} -> {1}", cID, ex.Message), cID));
                                    }
                                }
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogException(ex, GetType().Name + ": failure sending to " + connection.ToString(), TraceEventType.Error, 
                            HIL.PriorityFilter.DebugInt);

                        string cID = Utils.TryFunction(() => connection.ToString(), "endpoint unreachable");

                        MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                            string.Format("Failure sending data: {0} -> {1}", cID, ex.Message), cID));
                    }
                });
            }

            return ActionResult.Done;
        }

        /// <summary>
        /// Runs on a thread-pool thread outside both locks; exceptions are only logged, since no
        /// caller waits for this work.
        /// </summary>
        private void SendAsync(object state)
        {
            Tuple<Connection, MlgOperationArgumentOutputSettingsTCP, byte[]> asyncState = null;

            try
            {
                asyncState = ((Tuple<Connection, MlgOperationArgumentOutputSettingsTCP, byte[]>)state);

                // Null bytes mean the telegram could not be built, so nothing is sent.
                if (asyncState.Item3 != null)
                {
                    asyncState.Item1.Send(asyncState.Item3);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, GetType().Name + ": failure sending data", TraceEventType.Error, HIL.PriorityFilter.DebugInt);

                string cID = Utils.TryFunction(() => asyncState.Item1.ToString(), "endpoint unreachable");

                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet, 
                    string.Format("Failure sending data: {0} -> {1}", cID, ex.Message), cID));
            }
        }

        /// <summary>
        /// Stops all tcp/ip communication on this instance
        /// </summary>
        /// <returns>the status of the stop operation</returns>
        public override ActionResult StopAll()
        {
            // Disposes and clears under the lock so that ExecuteSend and ConfigPort cannot use a
            // link halfway through shutdown; a failing dispose is logged by Connection.Dispose and
            // the loop goes on.
            lock (ConnectionsLock)
            {
                _connections.ForEach(connection => connection.Dispose());
                _connections.Clear();
            }

            LogHelper.Log(GetType().Name + ": stopp all executed", TraceEventType.Information, HIL.PriorityFilter.DebugInt);

            MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType.Ethernet,
                "Stopping all ethernet communication"));

            return ActionResult.Done;
        }

        /// <summary>
        /// Guards _connections for ConfigPort, ExecuteSend and StopAll; code that also takes a
        /// link's ConfigurationsLock must take this one first.
        /// </summary>
        public object ConnectionsLock
        {
            get { return _connectionsLock; }
        }
        #endregion
    }
}
