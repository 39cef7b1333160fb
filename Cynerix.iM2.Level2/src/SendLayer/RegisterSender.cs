/*
 * Sends register telegrams when their data changes rather than on a single instrument event. Each
 * SendData asks every known telegram to check the data cache entry for changes. A telegram that
 * finds one raises DataChanged, and the handler writes the changed bytes and their offset to each
 * connection using that telegram. On connect, the telegram's full register image is written once.
 */
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.DataLayer;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.PhysicalLayer;
using Cynerix.iM2.Level2.Utils;

namespace Cynerix.iM2.Level2.SendLayer
{
    public class RegisterSender : SenderBase
    {
        private readonly List<RegisterTelegram> _telegrams = new List<RegisterTelegram>();

        public RegisterSender(DataManager dataManager)
            : base(dataManager, InstrumentOperation.OnAnyChange)
        {
        }

        public override void SendData(InstrumentOperation evt, int dataCacheIndex)
        {
            // This override does not call base.SendData or ShouldSend, so every event except
            // OnCalculationStart triggers a change check.
            if (connections.Count == 0
                || evt == InstrumentOperation.OnCalculationStart)
            {
                return;
            }

            foreach (var telegram in _telegrams)
            {
                telegram.CheckForChanges(dataManager[dataCacheIndex]);
            }
        }

        /// <summary>
        /// Connects the specified connection.
        /// </summary>
        /// <param name="channelConfiguration">The channel configuration.</param>
        /// <param name="connection">The connection.</param>
        protected override void OnConnect(ChannelConfiguration channelConfiguration, IPhysicalClient connection)
        {
            base.OnConnect(channelConfiguration, connection);

            if (channelConfiguration.Telegram is RegisterTelegram)
            {
                var telegram = (RegisterTelegram)channelConfiguration.Telegram;
                // Handlers are attached once per telegram even when several channels share it;
                // List.Contains decides this using the telegram's equality.
                if (!_telegrams.Contains(telegram))
                {
                    _telegrams.Add(telegram);

                    telegram.DataChanged += telegram_DataChanged;
                    telegram.DataCollection.DataItemValueChanged += DataCollection_DataItemValueChanged;
                }

                // A Capacity-sized array is passed to DataCollection.Apply at offset 0 and then
                // written whole, so a new connection starts with the complete image.
                var data = new byte[telegram.DataCollection.Capacity];
                telegram.DataCollection.Apply(data, 0);
                Write(connection, data, 0);
            }
        }

        private void DataCollection_DataItemValueChanged(object sender, DataItem item, int offset)
        {
            // The logged value is the state name when the item is not Valid, otherwise the value's
            // text, or an empty string for a null value.
            string value = (item.State != DataState.Valid) ? item.State.ToString() : ((item.Value != null) ? item.Value.ToString() : string.Empty);
            RegisterLogger.Log("Item Changed;" + item.Name + ";" + offset + ";" + value);
        }

        private void telegram_DataChanged(object sender, byte[] data, int offset)
        {
            foreach (var connection in connections.Keys)
            {
                // Compares references, since sender is typed object.
                if (connection.Telegram == sender)
                {
                    Write(connections[connection], data, offset);
                }
            }
        }

        private static void Write(IPhysicalClient c, byte[] data, int offset)
        {
            // Bus clients receive the offset; other clients receive only the data array and the
            // offset is not passed on.
            if (c is IPhysicalBus)
            {
                ((IPhysicalBus)c).WriteRegisters(data, offset);
            }
            else
            {
                c.Write(data);
            }
        }

        public override void Dispose()
        {
            _telegrams.ForEach(t => t.DataChanged -= telegram_DataChanged);
            _telegrams.Clear();

            base.Dispose();
        }
    }
}
