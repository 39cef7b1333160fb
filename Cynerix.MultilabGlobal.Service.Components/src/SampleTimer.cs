using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.iM2.Logging;
using System;

namespace Cynerix.MultilabGlobal.Service.Components
{
    /// <summary>
    /// SampleTimer is used to stop measurement after a defined number of seconds.
    /// </summary>
    public class SampleTimer : ComponentBase
    {
        /// <summary>
        /// Delegate for SampleTimer Elapsed event.
        /// </summary>
        public delegate void SampleTimerElapsedEventHandler();
        private double _sampleInterval = double.NaN;
        private double _numberOfSeconds = double.NaN;
        private int _totalSamples;
        private int _sampleCounter;

        /// <summary>
        /// Occurs when SampleTimer is elapsed.
        /// </summary>
        public event SampleTimerElapsedEventHandler SampleTimerElapsed;

        /// <summary>
        /// Gets or sets the sample interval in seconds
        /// </summary>
        public double SampleInterval
        {
            get
            {
                return _sampleInterval;
            }

            set
            {
                _sampleInterval = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of seconds that indicate the amount of time to be elapsed before SampleTimerElapsed event is fired.
        /// </summary>
        public double NumberOfSeconds
        {
            get
            {
                return _numberOfSeconds;
            }

            set
            {
                // If the limit is raised while the component is idle and the counter is already
                // past the old limit, the event fires immediately. The comparison is false while
                // the old value is still NaN.
                if (_numberOfSeconds < value)
                {
                    if (_sampleCounter > _totalSamples && this.State == ComponentState.Inactive && SampleTimerElapsed != null)
                    {
                        SampleTimerElapsed();
                    }
                }

                _numberOfSeconds = value;

                // The sample limit is recalculated from the new duration and the current
                // SampleInterval.
                CalculateTotalSamples();
            }
        }

        /// <summary>
        /// This method is used when optimization is OFF.
        /// It will perform default handling of the sample in the component.
        /// </summary>
        /// <param name="sample">Sample with measured values.</param>
        protected override void DoInternalWork(General.Sample.Sample sample)
        {
            _sampleCounter++;

            // The event fires on the first sample beyond the limit and again on every later
            // sample. For example, 10 s at a 0.5 s interval gives 20 samples, so the 21st sample
            // triggers it.
            if (_sampleCounter > _totalSamples && SampleTimerElapsed != null)
            {
                MlgLogger.Instance.WriteLogEntryAssync($"SampleTimer.Elapsed Timeout={this._numberOfSeconds}s TriggeringSampleIndex={sample.SampleIndex}", CategorySource.Apc, System.Diagnostics.TraceEventType.Information, PriorityFilter.DebugMax);
                SampleTimerElapsed();
            }
        }

        private void CalculateTotalSamples()
        {
            // Truncates to whole samples. For example, 1.0 s at a 0.3 s interval gives 3.
            _totalSamples = (int)(_numberOfSeconds / _sampleInterval);
        }

        /// <summary>
        /// Called after all properties are set.
        /// </summary>
        protected override void Initialize()
        {
            // Both values must be set before the limit can be computed.
            if (double.IsNaN(_sampleInterval))
            {
                throw new NotProperlyInitializedException("Sample interval is mandatory.");
            }

            if (double.IsNaN(_numberOfSeconds))
            {
                throw new NotProperlyInitializedException("Number of seconds is mandatory.");
            }

            CalculateTotalSamples();
        }
    }
}
