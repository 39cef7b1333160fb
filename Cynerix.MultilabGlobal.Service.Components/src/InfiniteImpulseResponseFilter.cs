/*
 * Smooths one channel in place with a first-order recursive filter. Each valid value is blended
 * with the previous output, weighted by CoëfficientPercentage, and the result is both written back
 * to the sample and kept as state. Invalid samples pass through untouched and leave the state as
 * it is.
 */
namespace Cynerix.MultilabGlobal.Service.Components
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Cynerix.MultilabGlobal.Service.General.Component;
    using Cynerix.MultilabGlobal.Service.General.Exception;
    using Cynerix.MultilabGlobal.Service.General.Sample;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The suppression of 'AvoidExcessiveClassCoupling' is approved by Core Team leader Alex Doe (2011/10/17).")]
    public class InfiniteImpulseResponseFilter : ComponentBase
    {
        private double _coëfficientPercentage = -1;
        private int _channelNumber = -1;

        private double _buffer = double.MinValue;

        public double CoëfficientPercentage
        {
            get { return _coëfficientPercentage; }
            set { _coëfficientPercentage = value; }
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

            // double.MinValue stands for "no history yet", so the first sample seeds the state. If
            // that first value is invalid, it does not become the seed.
            if (_buffer == double.MinValue && this.SampleIsValid(sample))
            {
                _buffer = sample.Values[this.ChannelNumber].Value;
            }

            if (this.SampleIsValid(sample))
            {
                // new = (p * x + (100 - p) * previous) / 100; with p 20, previous 10 and x 20 this
                // gives (400 + 800) / 100 = 12. On the seeding sample previous equals x, so the
                // first output equals its input. A p of 100 passes values unchanged, and a p of 0
                // holds the seed forever.
                sample.Values[this.ChannelNumber].Value = _buffer = ((_coëfficientPercentage * sample.Values[_channelNumber].Value) + ((100 - _coëfficientPercentage) * _buffer)) / 100;
            }
        }

        protected override void Initialize()
        {
            if (_channelNumber == -1)
            {
                throw new NotProperlyInitializedException(
                    "The Infinite Impulse Response filter is not properly initialized (channel number).");
            }

            // Only the -1 default counts as unset; no check against the 0 to 100 range is made
            // here.
            if (_coëfficientPercentage == -1)
            {
                throw new NotProperlyInitializedException(
                    "The Infinite Impulse Response filter is not properly initialized (coëfficient percentage).");
            }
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
