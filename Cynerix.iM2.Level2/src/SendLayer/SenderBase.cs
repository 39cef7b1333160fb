/*
 * Base for senders that write telegram data to connections when a chosen instrument operation
 * occurs. Connect keeps only channels whose WhenToSendOutTelegram matches this sender's operation.
 * On that operation, SendData fetches each telegram's data from the DataManager once and writes it
 * to every stored connection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.PhysicalLayer;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.DataLayer;

namespace Cynerix.iM2.Level2.SendLayer
{
    public abstract class SenderBase : IDisposable
    {
        private InstrumentOperation whenToSendOutTelegram;
        protected DataManager dataManager;
        /// <summary>
        /// Keyed by channel configuration; several channels can share one telegram.
        /// </summary>
        protected Dictionary<ChannelConfiguration, IPhysicalClient> connections = new Dictionary<ChannelConfiguration,IPhysicalClient>();

        public SenderBase(DataManager dataManager, InstrumentOperation instrumentEvent)
        {
            this.dataManager = dataManager;
            this.whenToSendOutTelegram = instrumentEvent;
        }

        public virtual void SendData(InstrumentOperation evt, int dataCacheIndex)
        {
            if (!ShouldSend(evt))
            {
                return;
            }

            if (connections.Count == 0)
            {
                return;
            }

            // Data is fetched once per distinct telegram. Example: with three channels, two of
            // them using telegram T1, GetTelegramData runs twice and Write runs three times.
            var lookupMap = new Dictionary<Telegram, byte[]>();

            connections.Keys.Select(c => c.Telegram)
                .Distinct()
                .Select(t => new KeyValuePair<Telegram, byte[]>(t, dataManager.GetTelegramData(t, dataCacheIndex)))
                .ToList()
                .ForEach(l => lookupMap.Add(l.Key, l.Value));

            foreach (var connection in connections.Keys)
            {
                Telegram telegram = connection.Telegram;
                byte[] data = lookupMap[telegram];
                connections[connection].Write(data);
            }
        }

        public bool ShouldSend(InstrumentOperation instrumentEvent)
        {
            if (instrumentEvent.Equals(whenToSendOutTelegram))
            {
                return true;
            }
            return false;
        }

        public void Connect(ChannelConfiguration channelConfiguration, IPhysicalClient connection)
        {
            if (channelConfiguration.WhenToSendOutTelegram.Equals(whenToSendOutTelegram))
            {
                // Dictionary.Add throws ArgumentException if the same channel configuration is
                // connected twice, and OnConnect is then skipped.
                connections.Add(channelConfiguration, connection);
                OnConnect(channelConfiguration, connection);
            }
        }

        /// <summary>
        /// Called after the connection is stored, so overrides already find it in connections.
        /// </summary>
        protected virtual void OnConnect(ChannelConfiguration channelConfiguration, IPhysicalClient connection)
        {
        }

        public virtual void Dispose()
        {

        }
    }
}
