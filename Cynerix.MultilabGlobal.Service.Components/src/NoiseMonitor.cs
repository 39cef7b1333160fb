/*
 * Accumulates a noise figure for one channel from the drops between consecutive valid values and
 * raises MaxNoiseExceeded when the total passes MaximumNoise. Rises add nothing, and each drop
 * adds twice its size. Only Initialize resets the total, so once it is over the limit every later
 * drop raises the event again.
 */
namespace Cynerix.MultilabGlobal.Service.Components
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Cynerix.MultilabGlobal.Service.General.Component;
    using Cynerix.MultilabGlobal.Service.General.Exception;
    using Cynerix.MultilabGlobal.Service.General.Sample;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The suppression of 'AvoidExcessiveClassCoupling' is approved by Core Team leader Alex Doe (2011/10/17).")]
    [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
    public class NoiseMonitor : ComponentBase
    {
        private int _channelNumber = -1;

        private double _maximumNoise = Double.NaN;
        /// <summary>
        /// NaN until the first valid value arrives. NaN samples are skipped without touching it, so
        /// the next difference spans the gap.
        /// </summary>
        private double _previousValue = Double.NaN;
        private double _measuredNoise = Double.NaN;

        public double MaximumNoise
        {
            get { return _maximumNoise; }
            set { _maximumNoise = value; }
        }

        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        public double MeasuredNoise
        {
            get
            {
                return _measuredNoise;
            }
        }

        public event EventHandler MaxNoiseExceeded;

        /// <summary>
        /// Copies the delegate to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null to invoke.
        /// </summary>
        protected virtual void RaiseMaxNoiseExceeded()
        {
            EventHandler handler = this.MaxNoiseExceeded;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        private bool SampleIsValid(Sample sample)
        {
            if (Double.IsNaN(sample.Values[this.ChannelNumber].Value))
            {
                return false;
            }

            return true;
        }

        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }

            if (SampleIsValid(sample))
            {
                var raiseMaxNoiseExceeded = false;

                var previous = _previousValue;
                var current = sample.Values[_channelNumber].Value;
                if (!Double.IsNaN(previous))
                {
                    var diff = current - previous;
                    if (diff < 0)
                    {
                        // With values 5, 3, 4, 1 the two drops add 4 and 6 and the rise is
                        // ignored, giving 10; with MaximumNoise 8 the event fires on the 1.
                        _measuredNoise += 2 * Math.Abs(diff);
                        if (_measuredNoise > _maximumNoise)
                        {
                            raiseMaxNoiseExceeded = true;
                        }
                    }
                }

                // Stored before the event is raised, so handlers see this value as the previous
                // one along with the updated MeasuredNoise.
                _previousValue = current;

                if (raiseMaxNoiseExceeded)
                {
                    RaiseMaxNoiseExceeded();
                }
            }
        }

        protected override void Initialize()
        {
            if (Double.IsNaN(_maximumNoise))
            {
                throw new NotProperlyInitializedException("Maximum noise is mandatory.");
            }

            if (_channelNumber == -1)
            {
                throw new NotProperlyInitializedException("channel number cannot be -1");
            }

            _measuredNoise = 0;
        }
    }
}
