/*
 * Holds the set of senders and fans connections and instrument events out to all of them.
 * Initialise builds a fresh set of eight senders and disposes any earlier set. Connect offers a
 * channel to every sender, and each keeps it only when its trigger matches. SendData passes each
 * event to every sender.
 */
using System;
using System.Collections.Generic;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.DataLayer;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.PhysicalLayer;

namespace Cynerix.iM2.Level2.SendLayer
{
    public class SendManager : IDisposable
    {
        private List<SenderBase> senders;
        private DataManager dataManager;
        private bool isInitialized;

        public void Initialise(DataManager dataManager)
        {
            if (dataManager == null)
            {
                throw new ArgumentNullException("dataManager");
            }

            // Old senders are disposed and replaced, so connections made before re-initialising
            // are not carried over.
            if (senders != null)
            {
                senders.ForEach(sender => sender.Dispose());
            }

            this.dataManager = dataManager;
            this.senders = new List<SenderBase>
            {
                new OnSampleSender(this.dataManager),
                new OnMeasurementEndSender(this.dataManager),
                new OnMeasurementStartedSender(this.dataManager),
                new OnNewApplicationSender(this.dataManager),
                new OnResultSender(this.dataManager),
                new OnPropertyChangedSender(this.dataManager),
                new RegisterSender(this.dataManager),
                new OnDemandSender(this.dataManager),
            };

            this.isInitialized = true;
        }

        public void Connect(ChannelConfiguration channelConfiguration, IPhysicalClient connection)
        {
            // Connect requires Initialise first, whereas SendData called before it just returns.
            if (!isInitialized)
            {
                throw new InvalidOperationException("SendManager must be initialized before any connection can be made");
            }

            foreach (var sender in senders)
            {
                sender.Connect(channelConfiguration, connection);
            }
        }

        /// <summary>
        /// Every sender sees every event and decides for itself whether to act; placeId is passed
        /// on as the data cache index.
        /// </summary>
        public void SendData(InstrumentOperation evt, int placeId)
        {
            if (senders == null)
            {
                return;
            }

            foreach (var sender in senders)
            {
                sender.SendData(evt, placeId);
            }
        }

        public void Dispose()
        {
            if (senders != null)
            {
                foreach (var sender in senders)
                {
                    sender.Dispose();
                }
            }
        }
    }
}
