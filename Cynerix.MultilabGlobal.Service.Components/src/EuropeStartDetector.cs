/*
 * Finds a start on one channel by judging a sliding window of the last StartDebounce valid values,
 * while holding the matching samples back and forwarding each one with RaiseTransmitSample as it
 * leaves the window. Each valid sample goes through TakeIntoAccount and then IsReadyToStart. A
 * start raises the start events and then flushes the held samples through Reset. An invalid sample
 * also calls Reset, so the window refills from empty before the next start can be found.
 * Initialize must run first to check the settings and create the cache.
 */
namespace Cynerix.MultilabGlobal.Service.Components
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;

    using Cynerix.MultilabGlobal.Service.General.Component;
    using Cynerix.MultilabGlobal.Service.General.Exception;
    using Cynerix.MultilabGlobal.Service.General.Sample;
    using Cynerix.MultilabGlobal.Service.General.State;

    [CLSCompliant(false), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The suppression of 'UseRethrowToPreserveStackDetails' is discussed with Core Team leader Alex Doe (2011/10/17).")]
    public class EuropeStartDetector : StartDetectorBase
    {
        /// <summary>
        /// Holds the samples whose channel values are in _samplesBuffer, oldest first; both lists
        /// grow, shrink and clear together.
        /// </summary>
        private Collection<Sample> _samplesCache;

        private double _minimumSlope = Double.NaN;
        private int _inclinePercentage = -1;

        public double MinimumSlope
        {
            get { return _minimumSlope; }
            set { _minimumSlope = value; }
        }

        public int InclinePercentage
        {
            get { return _inclinePercentage; }
            set { _inclinePercentage = value; }
        }

        public bool FireOnEnd { get; set; }

        /// <summary>
        /// True when the second-oldest value is not above the oldest, meaning the window's first
        /// step does not rise.
        /// </summary>
        private bool CheckInitialSlopeCondition()
        {
            var first = _samplesBuffer[1];
            var second = _samplesBuffer[0];
            var slope = first - second;

            return slope <= 0;
        }

        private bool CheckSlopeInclineCondition()
        {
            var validSamples = 0;

            int index;
            for (index = 1; index < _samplesBuffer.Count; index++)
            {
                var previousValue = _samplesBuffer[index - 1];
                if (_samplesBuffer[index] - previousValue >= _minimumSlope)
                {
                    validSamples++;
                }
            }

            // Share of the StartDebounce - 1 steps that rose by at least MinimumSlope: with
            // StartDebounce 5 and 3 of 4 steps rising this is 75, and Convert.ToInt32 rounds 66.67
            // to 67.
            var res = Convert.ToInt32(100d * (Convert.ToDouble(validSamples) / Convert.ToDouble(_startDebounce - 1)));

            return res < _inclinePercentage;
        }

        /// <summary>
        /// With FireOnEnd every held sample is forwarded in order; otherwise only the newest one is
        /// forwarded and the rest are dropped.
        /// </summary>
        private void Reset()
        {
            if (FireOnEnd)
            {
                foreach (var sample in _samplesCache)
                {
                    RaiseTransmitSample(sample);
                }
            }
            else
            {
                if (_samplesCache.Count > 0)
                {
                    RaiseTransmitSample(_samplesCache[_samplesCache.Count - 1]);
                }
            }

            _samplesCache.Clear();

            _samplesBuffer.Clear();
        }

        private void TakeIntoAccount(Sample sample)
        {
            _samplesCache.Add(sample);

            _samplesBuffer.Add(sample.Values[_channelNumber].Value);

            // Output lags input by the window length, because a sample is forwarded only when it
            // leaves the cache.
            if (_samplesBuffer.Count > _startDebounce)
            {
                _samplesBuffer.RemoveAt(0);

                var cachedSample = _samplesCache[0];
                _samplesCache.RemoveAt(0);
                RaiseTransmitSample(cachedSample);
            }
        }

        private void ExecuteStart(Sample sample)
        {
            base.RaiseStartDetected(true);
            RaiseStartDetectedOnSample(sample);
            // The triggering sample is already in the cache, so Reset forwards it after the start
            // has been raised.
            Reset();
        }

        private bool IsReadyToStart()
        {
            var res = false;

            // Only a full window is judged. A flat or falling first step, or too few rising steps,
            // is a veto, and res is negated so that a start needs both checks to pass.
            if (_samplesBuffer.Count == _startDebounce)
            {
                res = this.CheckInitialSlopeCondition();

                if (!res)
                {
                    res = this.CheckSlopeInclineCondition();
                }
                res = !res;
            }

            return res;
        }

        private bool IsValid(Sample sample)
        {
            return (sample.Values[_channelNumber].GetType() != typeof(TmpSampleValue) || ((TmpSampleValue)sample.Values[_channelNumber]).State == TmpSampleState.Valid)
                && !Double.IsNaN(sample.Values[_channelNumber].Value);
        }

        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }

            if (IsValid(sample))
            {
                this.TakeIntoAccount(sample);
                if (IsReadyToStart())
                {
                    this.ExecuteStart(sample);
                }
                GuardSample = true;
            }
            else
            {
                this.Reset();
            }
        }

        protected override void Initialize()
        {
            if (Double.IsNaN(_minimumSlope))
            {
                ThrowException("Start detector is not properly initialized (MinimumSlope is not set.).");
            }

            if (_inclinePercentage <= 0 || _inclinePercentage > 100)
            {
                ThrowException(
                    "Start detector is not properly initialized (InclinePercentage is not in bounds (1 - 100).).");
            }

            // At least 2 is needed because the slope checks read _samplesBuffer[1] and divide by
            // StartDebounce - 1.
            if (_startDebounce < 2)
            {
                ThrowException("Start detector is not properly initialized (StartDebounce must be at least 2.).");
            }

            _samplesCache = new Collection<Sample>();

            base.Initialize();
        }
    }
}
