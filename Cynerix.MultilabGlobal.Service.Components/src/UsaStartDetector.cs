using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.Components
{
    /// <summary>
    /// Detects the start by using temperature and voltage based criteria.
    /// </summary>
    [CLSCompliant(false)]
    public class UsaStartDetector : StartDetectorBase
    {
        #region private fields

        /// <summary>
        /// For persisting the temperature samples in case they should be fired on activity end.
        /// </summary>
        private Collection<Sample> _samplesCache;

        /// <summary>
        /// NaN marks an unset limit; Initialize refuses to run until both limits have been
        /// assigned.
        /// </summary>
        private double _minimumTreshold = double.NaN;
        private double _maximumTreshold = double.NaN;

        #endregion

        #region public properties

        /// <summary>
        /// The configured minimum threshold.
        /// </summary>
        public Double MinimumTreshold
        {
            get
            {
                return _minimumTreshold;
            }

            set
            {
                _minimumTreshold = value;
            }
        }

        /// <summary>
        /// The configured maximum threshold.
        /// </summary>
        public Double MaximumTreshold
        {
            get
            {
                return _maximumTreshold;
            }

            set
            {
                _maximumTreshold = value;
            }
        }

        /// <summary>
        /// When true the detected start-samples will included when the detection
        /// of the activity start is finished otherwise the downstream start samples
        /// will be removed from the further processing chain.
        /// </summary>
        public bool FireOnEnd { get; set; }

        #endregion

        #region protected/private methods

        /// <summary>
        /// Performs the temperature based start detection.
        /// </summary>
        /// <param name="sample">The current sample.</param>
        /// <exception cref="System.ArgumentNullException">The sample is null.</exception>
        /// <exception cref="NotProperlyInitializedException">At least limits have not been set</exception>
        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }

            // An invalid or out-of-range sample falls through to Reset, so the debounce count only
            // grows over consecutive candidate samples.
            if (IsValid(sample))
            {
                // if sample is not close
                if (IsCandidate(sample))
                {
                    // update membership counts
                    TakeIntoAccount(sample);

                    // is detected pattern ready to fire?
                    if (IsReadyToStart())
                    {
                        ExecuteStart(sample);
                    }

                    // While a pattern is being collected, the current sample is held back from
                    // downstream only when FireOnEnd is set; Reset later transmits the cached
                    // ones.
                    GuardSample = FireOnEnd;

                    return;
                }
            }

            // Any break in the run discards the partial pattern, so one bad sample restarts the
            // debounce from zero.
            Reset();
        }

        protected override void Initialize()
        {
            // Both limits must be assigned before the cache is created; otherwise Initialize
            // throws and the base initialization never runs.
            if (double.IsNaN(this._minimumTreshold))
            {
                ThrowException("Start detector is not properly initialized (MinimumThreshold is not set.).");
            }

            if (double.IsNaN(this._maximumTreshold))
            {
                ThrowException("Start detector is not properly initialized (MaximumThreshold is not set.).");
            }

            _samplesCache = new Collection<Sample>();

            base.Initialize();
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        protected void Reset()
        {
            // if tmp samples should be fired then ensure that right here
            if (FireOnEnd)
            {
                // Cached samples are transmitted in arrival order before the cache is cleared, so
                // none are lost when detection aborts or completes.
                foreach (Sample sample in _samplesCache)
                {
                    RaiseTransmitSample(sample);
                }
            }

            _samplesCache.Clear();
            _samplesBuffer.Clear();
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <param name="sample">The sample.</param>
        private void ExecuteStart(Sample sample)
        {
            // The start is raised before Reset so that listeners see it before any cached samples
            // are replayed.
            RaiseStartDetected(true);

            RaiseStartDetectedOnSample(sample);

            // after fire make ready to restart
            Reset();
        }

        /// <summary>
        /// Takes into account.
        /// </summary>
        /// <param name="sample">The sample.</param>
        private void TakeIntoAccount(Sample sample)
        {
            _samplesCache.Add(sample);
            _samplesBuffer.Add(sample.Values[_channelNumber].Value);
        }

        /// <summary>
        /// Determines whether this instance is ready to start.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if this instance is ready to start; otherwise, <c>false</c>.
        /// </returns>
        private bool IsReadyToStart()
        {
            // Equality rather than >= is enough because ExecuteStart resets both buffers as soon
            // as the count is reached.
            return this._samplesBuffer.Count == this._startDebounce;
        }

        /// <summary>
        /// Determines whether this sample is a candidate.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if this sample is a candidate; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCandidate(Sample sample)
        {
            double sampleTemperature = sample.Values[_channelNumber].Value;
            // The range is half-open: a value equal to the minimum counts, a value equal to the
            // maximum does not.
            return sampleTemperature >= this._minimumTreshold && sampleTemperature < this._maximumTreshold;
        }

        /// <summary>
        /// Determines whether the current sample is valid.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <returns>
        ///     <c>true</c> if the current sample is valid; otherwise, <c>false</c>.
        /// </returns>
        protected bool IsValid(Sample sample)
        {
            // Non-temperature values pass the state check and are rejected only when NaN;
            // temperature values must also report the Ok state.
            return ((sample.Values[_channelNumber].GetType() != typeof(TmpSampleValue))
              || (((TmpSampleValue)(sample.Values[_channelNumber])).State == TmpSampleState.Valid))
                && (!double.IsNaN(sample.Values[_channelNumber].Value));
        }

        #endregion
    }
}
