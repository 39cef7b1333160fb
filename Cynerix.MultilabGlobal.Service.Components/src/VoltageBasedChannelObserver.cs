/*
 * Raises the channel-open event when a channel's voltage stays outside the inclusive range
 * [MinimumValidVoltage, MaximumValidVoltage] for a run of consecutive samples. The run length is
 * the detect debounce divided by the sample interval, computed in Initialize. Invalid channels,
 * NaN voltages and in-range samples all reset the run. After firing, the counter restarts, so a
 * lasting condition fires again after each full run.
 */
using System;

using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class VoltageBasedChannelObserver : ChannelObserverBase
    {
        private double _minValidVoltage = double.NaN;
        private double _maxValidVoltage = double.NaN;
        /// <summary>
        /// -1 until Initialize computes it.
        /// </summary>
        private int _maxNumberOfOpenSamples = -1;
        /// <summary>
        /// Counts consecutive out-of-range samples.
        /// </summary>
        private int _numberOpenSamplesCounter;

        /// <summary>
        /// Minimum value for the channel, under this value an open condition triggers the 
        /// channel open event
        /// </summary>
        public double MinimumValidVoltage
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

        /// <summary>
        /// Maximum value for the channel, if the value exceeds this limit, an open condition 
        /// triggers the channel open event
        /// </summary>
        public double MaximumValidVoltage
        {
            get
            {
                return _maxValidVoltage;
            }
            set
            {
                _maxValidVoltage = value;
            }
        }

        #region Overrides

        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }
            // Invalid or NaN readings reset the run rather than extend it.
            if ((sample.Values[_channelNumber].ChannelIsValid) && (!double.IsNaN(sample.Values[_channelNumber].VoltageValue)))
            {
                // The bounds are inclusive, so a voltage exactly at a limit counts as valid.
                if (!(_minValidVoltage <= sample.Values[_channelNumber].VoltageValue) || !(sample.Values[_channelNumber].VoltageValue <= _maxValidVoltage))
                {
                   _numberOpenSamplesCounter++;
                    // With a debounce of 1.0 and an interval of 0.25 the limit is 4, so the fourth
                    // consecutive out-of-range sample fires. A limit of 0 fires on the first one.
                    if (_numberOpenSamplesCounter >= _maxNumberOfOpenSamples)
                    {
                        FireChannelOpenEvent();
                        // Restarting the count makes a lasting condition fire again every
                        // limit-length run.
                        _numberOpenSamplesCounter = 0;
                    }
                }
                else
                {
                    _numberOpenSamplesCounter = 0;
                }
            }
            else
            {
                _numberOpenSamplesCounter = 0; 
            }
        }

        protected override void Initialize()
        {
            if (_channelNumber==-1)
            {
                throw new NotProperlyInitializedException("Channel number was not properly initialized");
            }
            if (double.IsNaN(_detectDebounce))
            {
                throw new NotProperlyInitializedException("Detect debounce was not properly initialized");
            }
            if (double.IsNaN(_minValidVoltage))
            {
                throw new NotProperlyInitializedException("Minimum valid voltage was not properly initialized");
            }
            if (double.IsNaN(_maxValidVoltage))
            {
                throw new NotProperlyInitializedException("Maximum valid voltage was not properly initialized");
            }
            if (double.IsNaN(_sampleInterval))
            {
                throw new NotProperlyInitializedException("Sample interval was not properly initialized");
            }
            // The cast truncates, so a debounce of 1.0 with an interval of 0.3 gives 3, not 3.33.
            _maxNumberOfOpenSamples = (int)(_detectDebounce / _sampleInterval);
        }
        #endregion
    }
}
