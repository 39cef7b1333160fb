/*
 * Routes instrument events into outgoing data and reports read data and log messages back to
 * listeners. The constructor subscribes to the instrument's events, and each handler first updates
 * the buffered state in DataManager for the event's place and then asks SendManager to send with a
 * matching InstrumentOperation. Configure builds the PhysicalManager once, passing this manager to
 * it, then sets up physical connections before wiring each channel to its client. The internal
 * Notify methods pass data to the optional callback first and then raise the matching .NET event.
 * Dispose unsubscribes from the instrument events and disposes the physical and send managers.
 */
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.Contracts;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.DataLayer;
using Cynerix.iM2.Level2.PhysicalLayer;
using Cynerix.iM2.Level2.SendLayer;
using System;
using System.Collections.Generic;

namespace Cynerix.iM2.Level2
{
    public class Level2Manager : ILevel2Manager, IDisposable
    {
        /// <summary>
        /// Created with the object; Configure hands dataManager to it on every call, so handlers
        /// share one buffered data store with the sender.
        /// </summary>
        private SendManager sendManager = new SendManager();
        private DataManager dataManager = new DataManager();
        /// <summary>
        /// Stays null until the first Configure call, which is why TwinCatRestarted checks it
        /// before use.
        /// </summary>
        private PhysicalManager physicalManager;

        protected List<ChannelConfiguration> currentConfigurations;
        protected List<Telegram> currentTelegrams;

        /// <summary>
        /// Guards PhysicalManager creation so repeated Configure calls reuse the same instance and
        /// only reconfigure it.
        /// </summary>
        private bool isConfigured;
        private IInstrumentEvents eventingCallback;
        private IInstrumentCallback instrumentCallback;

        public event EventHandler<DataBufferEventArgs> DataRead;
        public event EventHandler<MessageEventArgs> LogMessageReceived;

        /// <summary>
        /// Leaves both callbacks null and never calls InitializeEvents, so an instance built this
        /// way subscribes to no instrument events.
        /// </summary>
        protected Level2Manager()
        {
        }

        public Level2Manager(IInstrumentEvents eventingEvents)
            : this(eventingEvents, null)
        {

        }

        /// <summary>
        /// callbackHandler may be null; notifications then reach only the DataRead and
        /// LogMessageReceived events.
        /// </summary>
        public Level2Manager(IInstrumentEvents eventingEvents, IInstrumentCallback callbackHandler)
        {
            eventingCallback = eventingEvents;
            instrumentCallback = callbackHandler;

            // Subscription happens at construction rather than in Configure, so instrument events
            // can reach the handlers before any channel is connected.
            InitializeEvents();
        }

        /// <summary>
        /// The finalizer path passes false, which skips unsubscribing and clearing the lists but
        /// still disposes the managers.
        /// </summary>
        ~Level2Manager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Configure Level2 based on given parameters
        /// </summary>
        /// <param name="physicalConfigurations">list of physical connections</param>
        /// <param name="telegrams">list of required telegrams</param>
        /// <param name="channelConfigurations">list of required channels</param>
        public virtual void Configure(List<PhysicalConfiguration> physicalConfigurations, List<Telegram> telegrams, List<ChannelConfiguration> channelConfigurations)
        {
            if (!isConfigured)
            {
                physicalManager = new PhysicalManager(this);

                isConfigured = true;
            }

            // The caller's lists are kept by reference, not copied, and Dispose later clears them,
            // which also empties the caller's lists.
            this.currentConfigurations = channelConfigurations;
            this.currentTelegrams = telegrams;

            sendManager.Initialise(dataManager);
            // Physical connections must be configured before channels, because the channel loop
            // looks up each channel's client from physicalManager.
            physicalManager.Configure(physicalConfigurations);
            this.Configure(channelConfigurations);
        }

        /// <summary>
        /// A channel whose PhysicalConfiguration has no client (null lookup) is skipped without
        /// error, and an empty list connects nothing.
        /// </summary>
        private void Configure(List<ChannelConfiguration> channelConfigurations)
        {
            foreach (var channelConfiguration in channelConfigurations)
            {
                IPhysicalClient physicalClient = physicalManager.GetPhysicalClient(channelConfiguration.PhysicalConfiguration);
                if (physicalClient != null)
                {
                    Connect(channelConfiguration, physicalClient);
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        internal void Connect(ChannelConfiguration channelConfiguration, IPhysicalClient connection)
        {
            sendManager.Connect(channelConfiguration, connection);
        }

        /// <summary>
        /// The callback receives the data before event subscribers do; with no callback, only the
        /// event is raised.
        /// </summary>
        internal void NotifyDataRead(DataBufferEventArgs e)
        {
            if (instrumentCallback != null)
            {
                instrumentCallback.DataRead(e);
            }
            OnDataRead(e);
        }

        /// <summary>
        /// Raised when data is read
        /// </summary>
        /// <param name="e">dataset</param>
        protected virtual void OnDataRead(DataBufferEventArgs e)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe between the null
            // check and the call from causing a null invocation.
            EventHandler<DataBufferEventArgs> localEvent = DataRead;
            if (localEvent != null)
            {
                localEvent(this, e);
            }
        }

        internal void NotifyLogMessageReceived(MessageEventArgs e)
        {
            if (instrumentCallback != null)
            {
                instrumentCallback.LogMessageReceived(e);
            }
            OnLogMessageReceived(e);
        }

        /// <summary>
        /// Raised when a log message is received
        /// </summary>
        /// <param name="e">the log message</param>
        protected virtual void OnLogMessageReceived(MessageEventArgs e)
        {
            // Same local-copy pattern as OnDataRead, for the same reason.
            EventHandler<MessageEventArgs> localEvent = LogMessageReceived;
            if (localEvent != null)
            {
                localEvent(this, e);
            }
        }

        /// <summary>
        /// With disposing true, the method also unhooks instrument events and clears the stored
        /// lists; the managers are disposed on both paths.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UninitializeEvents();
                if (currentConfigurations != null)
                {
                    currentConfigurations.Clear();
                    currentConfigurations = null;
                }
                if (currentTelegrams != null)
                {
                    currentTelegrams.Clear();
                    currentTelegrams = null;
                }
            }
            if (this.physicalManager != null)
            {
                this.physicalManager.Dispose();
            }
            if (this.sendManager != null)
            {
                this.sendManager.Dispose();
            }
            DataRead = null;
            // Prevents the finalizer from running again after an explicit Dispose has already
            // released the managers.
            GC.SuppressFinalize(this);
        }

        private void InitializeEvents()
        {
            if (eventingCallback != null)
            {
                eventingCallback.MeasurementStarted += new EventHandler<InstrumentEventArgs>(this.MeasurementStarted);
                eventingCallback.MeasurementStopped += new EventHandler<InstrumentEventArgs>(this.MeasurementStopped);
                eventingCallback.NewApplication += new EventHandler<InstrumentEventArgs>(this.NewApplication);
                eventingCallback.NewSample += new EventHandler<InstrumentSampleEventArgs>(this.NewSample);
                eventingCallback.NewResult += new EventHandler<InstrumentResultEventArgs>(this.NewResult);
                eventingCallback.PropertyChanged += new EventHandler<InstrumentPropertyEventArgs>(this.PropertyChanged);
                eventingCallback.TwinCatRestarted += new EventHandler<DateTimeEventArgs>(this.TwinCatRestarted);
            }
        }

        private void UninitializeEvents()
        {
            if (eventingCallback != null)
            {
                // Removing a newly built delegate works because delegate equality compares target
                // and method, so it matches the one added in InitializeEvents.
                eventingCallback.MeasurementStarted -= new EventHandler<InstrumentEventArgs>(this.MeasurementStarted);
                eventingCallback.MeasurementStopped -= new EventHandler<InstrumentEventArgs>(this.MeasurementStopped);
                eventingCallback.NewApplication -= new EventHandler<InstrumentEventArgs>(this.NewApplication);
                eventingCallback.NewSample -= new EventHandler<InstrumentSampleEventArgs>(this.NewSample);
                eventingCallback.NewResult -= new EventHandler<InstrumentResultEventArgs>(this.NewResult);
                eventingCallback.PropertyChanged -= new EventHandler<InstrumentPropertyEventArgs>(this.PropertyChanged);
                eventingCallback.TwinCatRestarted -= new EventHandler<DateTimeEventArgs>(this.TwinCatRestarted);
            }
        }

        /// <summary>
        /// TwinCAT has been restarted - obtain uptime data. It is assumed BL handles any recovery required.
        /// </summary>
        protected void TwinCatRestarted(object sender, DateTimeEventArgs e)
        {
            // A local copy is taken so the null check and the call use the same reference; before
            // Configure it is null and the restart is ignored.
            PhysicalManager localPhysicalManager = this.physicalManager;
            if (localPhysicalManager != null)
            {
                localPhysicalManager.NotifyTwinCatRestarted(e.DateTime);
            }
        }

        /// <summary>
        /// Every handler updates dataManager before calling SendData so the send sees the new state
        /// for that PlaceID.
        /// </summary>
        protected void PropertyChanged(object sender, InstrumentPropertyEventArgs property)
        {
            // set the property
            dataManager.SetProperty(property);

            // send the data
            sendManager.SendData(InstrumentOperation.OnPropertyChanged, property.PlaceID);
        }

        protected void NewSample(object sender, InstrumentSampleEventArgs instrumentSample)
        {
            // add the sample
            dataManager.AddSample(instrumentSample);

            // send the data
            sendManager.SendData(InstrumentOperation.OnNewSample, instrumentSample.PlaceID);
        }

        protected void NewResult(object sender, InstrumentResultEventArgs instrumentResult)
        {
            // add the result
            dataManager.AddResult(instrumentResult);

            // send the data
            sendManager.SendData(InstrumentOperation.OnNewResult, instrumentResult.PlaceID);
        }

        /// <summary>
        /// A new application initialises the place's buffered data, whereas MeasurementStarted only
        /// resets it.
        /// </summary>
        protected void NewApplication(object sender, InstrumentEventArgs args)
        {
            // upon new application, initialise the buffered data
            dataManager.InitialiseData(args.PlaceID);

            // send the state
            sendManager.SendData(InstrumentOperation.OnNewApplication, args.PlaceID);
        }

        /// <summary>
        /// Only the state is sent; buffered data for the place is left as it is until the next
        /// start or new application.
        /// </summary>
        protected void MeasurementStopped(object sender, InstrumentEventArgs args)
        {
            // send the state
            sendManager.SendData(InstrumentOperation.OnMeasurementStopped, args.PlaceID);
        }

        /// <summary>
        /// Resetting before sending means the started message goes out with cleared buffered data
        /// for that place.
        /// </summary>
        protected void MeasurementStarted(object sender, InstrumentEventArgs args)
        {
            // upon measurement start, reset the buffered data
            dataManager.ResetData(args.PlaceID);

            // send the state
            sendManager.SendData(InstrumentOperation.OnMeasurementStarted, args.PlaceID);
        }
    }
}
