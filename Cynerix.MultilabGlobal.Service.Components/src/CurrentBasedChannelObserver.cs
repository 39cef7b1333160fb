using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;
using System;

namespace Cynerix.MultilabGlobal.Service.Components
{
    /// <summary>
    /// Raises a channel-open event after a run of consecutive valid samples below the minimum
    /// current.
    /// </summary>
    public class CurrentBasedChannelObserver : ChannelObserverBase
    {
        /// <summary>
        /// Holds the minimum current value which has to be exceeded to classify the sample as valid.
        /// </summary>
        private double _minValidCurrent = double.NaN;

        /// <summary>
        /// Holds the amount of samples which have to be open until a channel open event is raised.
        /// </summary>
        private int _maxNumberOfOpenSamples = -1;

        /// <summary>
        /// Saves the amount of open samples within one detect debounce time frame.
        /// </summary>
        private int _numberOpenSamplesCounter = 0;

        /// <summary>
        /// Stores the minimum valid current used by this instance.
        /// </summary>
        public double MinimumValidCurrent
        {
            get { return this._minValidCurrent; }
            set { this._minValidCurrent = value; }
        }

        /// <summary>
        /// Works the data.
        /// </summary>
        /// <param name="sample">The new sample.</param>
        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }

            // A sample that is invalid, NaN or at or above the minimum breaks the run and resets
            // the count.
            if (sample.Values[_channelNumber].ChannelIsValid && !double.IsNaN(sample.Values[this._channelNumber].Value) && sample.Values[this._channelNumber].Value < MinimumValidCurrent)
            {
                this._numberOpenSamplesCounter++;

                // After firing, the count restarts, so a channel that stays open fires again every
                // _maxNumberOfOpenSamples samples.
                if (this._numberOpenSamplesCounter >= _maxNumberOfOpenSamples)
                {
                    FireChannelOpenEvent();
                    this._numberOpenSamplesCounter = 0;
                }
            }
            else
            {
                this._numberOpenSamplesCounter = 0;
            }
        }

        protected override void Initialize()
        {
            if (_channelNumber == -1)
                throw new NotProperlyInitializedException("Channel number was not properly initialized");
            if (double.IsNaN(_detectDebounce))
                throw new NotProperlyInitializedException("Detect debounce was not properly initialized");
            if (double.IsNaN(_minValidCurrent))
                throw new NotProperlyInitializedException("Minimum valid current was not properly initialized");
            if (double.IsNaN(_sampleInterval))
                throw new NotProperlyInitializedException("Sample interval was not properly initialized");

            // Truncated; for example a debounce of 0.5 s at an interval of 0.1 s gives 5 samples.
            // A result of 0 makes every low sample fire.
            _maxNumberOfOpenSamples = (int)(_detectDebounce / _sampleInterval);
        }
    }
}
