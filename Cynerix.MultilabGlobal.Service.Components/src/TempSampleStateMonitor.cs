/*
 * Watches the temperature sample state of one channel and raises TempSampleStateChanged each time
 * that state differs from the last one seen. DoInternalWork reads the channel's value, keeps only
 * TmpSampleValue entries, stores the new state in SampleState and then notifies subscribers.
 * Initialize requires that ChannelNumber was set, and deactivation drops every subscriber.
 */
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class TempSampleStateMonitor : ComponentBase
    {
        #region Delegates
        public delegate void TempSampleStateChangedHandler(object sender, TmpSampleState tempSampleState);
        #endregion Delegates

        #region Events
        /// <summary>
        /// Signals a changed temp sample status to all registered subscribers.
        /// </summary>
        public event TempSampleStateChangedHandler TempSampleStateChanged;

        /// <summary>
        /// Signals the TempSampleStateChanged event.
        /// </summary>
        /// <param name="tempSampleState">State of the temp sample.</param>
        protected virtual void RaiseTempStateChanged(TmpSampleState tempSampleState)
        {
            // Copies the delegate to a local first, so a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            TempSampleStateChangedHandler handler = TempSampleStateChanged;
            if (handler != null) handler(this, tempSampleState);
        }
        #endregion Events

        #region Members
        /// <summary>
        /// Starts at the default TmpSampleState value, so a first sample reporting that default
        /// value raises no event.
        /// </summary>
        private TmpSampleState _sampleState;
        #endregion Members

        #region Properties
        public TmpSampleState SampleState
        {
            get { return _sampleState; }
            protected set { this._sampleState = value; }
        }

        private int _channelNumber = -1;
        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { this._channelNumber = value; }
        }
        #endregion Properties

        /// <summary>
        /// Does the actual work on the data.
        /// </summary>
        /// <param name="sample">The new sample.</param>
        protected override void DoInternalWork(Sample sample)
        {

            // Samples whose value list is too short for the channel are ignored; values of another
            // type are skipped by the as-cast below.
            if (sample != null && sample.Values.Count > this._channelNumber)
            {
                TmpSampleValue sampleValue = sample.Values[_channelNumber] as TmpSampleValue;
                if (sampleValue != null)
                {
                    TmpSampleState measuredSampleState = sampleValue.State;
                    if (measuredSampleState != SampleState)
                    {
                        // The state is stored before the event is raised, so handlers reading
                        // SampleState already see the new value.
                        SampleState = measuredSampleState;
                        RaiseTempStateChanged(SampleState);
                    }
                }
            }
        }

        /// <summary>
        /// Initialize the instance -> called by base logic.
        /// </summary>
        protected override void Initialize()
        {
            if (_channelNumber == -1)
            {
                throw new NotProperlyInitializedException("ChannelNumber not initialized");
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
        }

        protected override void OnDeactivating()
        {
            // Clearing the event removes every subscriber, so after deactivation no handler is
            // called until new ones register.
            TempSampleStateChanged = null;
            base.OnDeactivating();
        }
    }
}
