using System;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.General.Component
{
    /// <summary>
    /// Base class for a channel observer.
    /// </summary>
    public abstract class ChannelObserverBase : ComponentBase
    {
        /// <summary>
        /// Occurs when a channel get an active sample
        /// </summary>
        public event ChannelOpenEventHandler ChannelOpen;

        /// <summary>
        /// Represents the event handler of the channel open
        /// </summary>
        public delegate void ChannelOpenEventHandler();

        /// <summary>
        /// The channel number of this observer of operating on
        /// </summary>
        [System.CLSCompliant(false)]
        protected int _channelNumber = -1;

        /// <summary>
        /// The detect debounce in miliseconds
        /// </summary>
        [System.CLSCompliant(false)]
        protected double _detectDebounce = Double.NaN;

        /// <summary>
        /// The sample interval in miliseconds
        /// </summary>
        [System.CLSCompliant(false)]
        protected double _sampleInterval = Double.NaN;

        /// <summary>
        /// Gets or sets the channel number.
        /// </summary>
        /// <value>
        /// The channel number.
        /// </value>
        public int ChannelNumber 
        {
            get { return _channelNumber; } 
            set { _channelNumber = value; } 
        }

        /// <summary>
        /// Gets or sets the detect debounce.
        /// </summary>
        /// <value>
        /// The detect debounce.
        /// </value>
        public double DetectDebounce
        {
            get { return _detectDebounce; }
            set { _detectDebounce = value; }
        }

        /// <summary>
        /// Gets or sets the sample interval.
        /// </summary>
        /// <value>
        /// The sample interval.
        /// </value>
        public double SampleInterval
        {
            get { return _sampleInterval; }
            set { _sampleInterval = value; }
        }

        /// <summary>
        /// Get the channel open state
        /// </summary>
        public bool ChannelIsOpen { get { return _channelIsOpen; } set { _channelIsOpen = value; } }

        private bool _channelIsOpen = false;

        /// <summary>
        /// Fires the channel open event.
        /// </summary>
        protected void FireChannelOpenEvent()
        {
            // Announce that channel is open.
            MlgLogger.Instance.WriteLogEntryAssync("ChannelObserverBase FireChannelOpenEvent in " + ToString(), CategorySource.SourceDebug, System.Diagnostics.TraceEventType.Information, PriorityFilter.DefaultMinimum);
            // The flag is set before the handlers run, so they already see ChannelIsOpen as true.
            this._channelIsOpen = true;
            // Handlers run synchronously on the caller's thread, and an exception in a handler
            // propagates to the caller. Repeated calls fire the event again, because nothing
            // guards against it.
            if (ChannelOpen != null )
                ChannelOpen();
        }
    }
}
