/*
 * Replaces one channel of each sample, in place, with the mean of the last NumberOfSamples valid
 * values on that channel. Invalid samples do not enter the window but are still overwritten with
 * the current mean. If no valid value has arrived yet, the mean is 0/0, which is NaN. Initialize
 * must run first to create the window.
 */
namespace Cynerix.MultilabGlobal.Service.Components
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using Cynerix.MultilabGlobal.Service.General.Component;
    using Cynerix.MultilabGlobal.Service.General.Exception;
    using Cynerix.MultilabGlobal.Service.General.Sample;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The suppression of 'AvoidExcessiveClassCoupling' is approved by Core Team leader Alex Doe (2011/10/17).")]
    public class FiniteImpulseResponseFilter : ComponentBase
    {
        private double _tempValue;

        private int _numberOfSamples = -1;
        private int _channelNumber = -1;

        private List<double> _buffer;

        public int NumberOfSamples
        {
            get { return _numberOfSamples; }
            set { _numberOfSamples = value; }
        }

        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }

            if (this.SampleIsValid(sample))
            {
                // Drops the oldest value before adding, so the window never holds more than
                // NumberOfSamples: with 3 and inputs 2, 4, 6, 8 the window becomes 4, 6, 8 and the
                // output is 6.
                if (_buffer.Count >= _numberOfSamples)
                {
                    _buffer.RemoveAt(0);
                }
                _buffer.Add(sample.Values[this.ChannelNumber].Value);
            }

            _buffer.ForEach(value => _tempValue += value);

            sample.Values[_channelNumber].Value = _tempValue / _buffer.Count;

            // _tempValue is only an accumulator, so it is zeroed for the next call.
            _tempValue = 0;
        }

        protected override void Initialize()
        {
            // Only the -1 default counts as unset; no other range check is made here for either
            // setting.
            if (_channelNumber == -1)
            {
                throw new NotProperlyInitializedException(
                    "The Finite Impulse Response filter is not properly initialized (channel number).");
            }

            if (_numberOfSamples == -1)
            {
                throw new NotProperlyInitializedException(
                    "The Finite Impulse Response filter is not properly initialized (number of samples).");
            }

            _buffer = new List<double>();
        }

        /// <summary>
        /// Rejects a TmpSampleValue whose State is not Valid, and any NaN value.
        /// </summary>
        private bool SampleIsValid(Sample sample)
        {
            if (sample.Values[_channelNumber] is TmpSampleValue &&
                (((TmpSampleValue)sample.Values[_channelNumber]).State != Service.General.State.TmpSampleState.Valid))
            {
                return false;
            }

            if (Double.IsNaN(sample.Values[this.ChannelNumber].Value))
            {
                return false;
            }

            return true;
        }
    }
}
