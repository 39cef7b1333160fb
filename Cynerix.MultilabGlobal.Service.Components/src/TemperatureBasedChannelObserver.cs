/*
 * Raises a channel-open event once enough consecutive samples on the observed channel look open. A
 * sample counts as open when its channel is valid and one of two things holds. Either it is a
 * TmpSampleValue whose state is not Valid, or its voltage is below MinimumValidVoltage. Initialize
 * sets the required run length from detect debounce divided by sample interval. It throws if any
 * required setting is still at its unset value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.Components
{
    /// <summary>
    /// Provides an implementation for observing the channel activity by 
    /// using sample temperature information
    /// </summary>
    public class TemperatureBasedChannelObserver : ChannelObserverBase
    {
        #region private fields

        /// <summary>
        /// NaN means not set, and Initialize rejects it.
        /// </summary>
        private double _minValidVoltage = double.NaN;
        /// <summary>
        /// Stays -1 until Initialize computes it.
        /// </summary>
        private Int32 _maxNumberOfOpenSamples = -1;
        private int _numberOpenSamplesCounter = 0;

        #endregion

        #region public properties

        /// <summary>
        /// The minimum negative voltage - lower values are recognized as valid.
        /// </summary>
        public Double MinimumValidVoltage
        {
            get
            {
                return _minValidVoltage;
            }
            set
            {
                _minValidVoltage = value;
            }
        }

        #endregion


        #region protected method

        /// <summary>
        /// Performs the work of this instance - detects the closed and open state of the sensor.
        /// </summary>
        /// <param name="sample">The sample that has to be processed.</param>
        /// <exception cref="GeneralException">The channel number was not properly initialized.</exception>
        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }

            if (sample.Values[ChannelNumber].ChannelIsValid)
            {
                // && binds tighter than ||, so the voltage test applies to any value type, not
                // only TmpSampleValue.
                if (sample.Values[ChannelNumber] is TmpSampleValue &&
                    ((TmpSampleValue)sample.Values[ChannelNumber]).State != TmpSampleState.Valid
                    || sample.Values[ChannelNumber].VoltageValue < this.MinimumValidVoltage)
                {
                    this._numberOpenSamplesCounter++;
                    // With a limit of 5, the event fires on the fifth open sample in a row, and
                    // the counter reset means the next event needs five more. A limit of 0 or 1
                    // fires on every open sample.
                    if (this._numberOpenSamplesCounter < this._maxNumberOfOpenSamples)
                    {
                        return;
                    }
                    FireChannelOpenEvent();
                    this._numberOpenSamplesCounter = 0;
                    return;

                }
            }
            // Reached by closed samples and by samples whose channel is invalid, so both break a
            // run of open samples.
            this._numberOpenSamplesCounter = 0;
        }
        
        protected override void Initialize()
        {
            if (this._channelNumber == -1)
            {
                throw new NotProperlyInitializedException("Channel number was not properly initialized");
            }

            if (double.IsNaN(this._detectDebounce))
            {
                throw new NotProperlyInitializedException("Detect debounce was not properly initialized");
            }

            if (double.IsNaN(this._sampleInterval))
            {
                throw new NotProperlyInitializedException("Sample interval was not properly initialized");
            }

            if (double.IsNaN(this._minValidVoltage))
            {
                throw new NotProperlyInitializedException("Minimum valid voltage was not properly initialized");
            }

            // The cast truncates, so a debounce of 0.5 and an interval of 0.2 give 2.5, which
            // becomes 2.
            this._maxNumberOfOpenSamples = (int)(this._detectDebounce / this._sampleInterval);
        }
        
        #endregion
    }
}
