/*
 * Watches one channel for the change across a fixed window of valid samples, and raises
 * ShapeViolated when that change reaches a new extreme that also passes ShapeThreshold. The window
 * holds SampleRate / 2 + 1 samples. The strategy decides both which direction counts as more
 * extreme and how the threshold is compared. ClosestShape keeps the most extreme change seen since
 * Initialize, which must run first to size the window and clear that state.
 */
namespace Cynerix.MultilabGlobal.Service.Components
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using Cynerix.MultilabGlobal.Service.General.Component;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Exception;
    using Cynerix.MultilabGlobal.Service.General.Sample;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The suppression of 'AvoidExcessiveClassCoupling' is approved by Core Team leader Alex Doe (2011/10/17).")]
    [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
    public class ShapeMonitor : ComponentBase
    {
        public enum ShapeStrategy
        {
            SmallerThan,
            SmallerThanOrEquals,
            BiggerThanOrEquals,
            BiggerThan
        }

        private int _channelNumber = -1;

        private double _shapeThreshold = Double.NaN;

        private int _sampleRate = -1;
        private int _evaluationSize = -1;

        /// <summary>
        /// NaN means no full window has been judged since Initialize.
        /// </summary>
        private double _closestShape = Double.NaN;

        private ShapeStrategy _strategy = ShapeStrategy.SmallerThan;

        private List<Sample> _samples;

        public ShapeStrategy Strategy
        {
            get { return _strategy; }
            set { _strategy = value; }
        }

        public double ShapeThreshold
        {
            get { return _shapeThreshold; }
            set { _shapeThreshold = value; }
        }

        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        public int SampleRate
        {
            get { return _sampleRate; }
            set { _sampleRate = value; }
        }

        public double ClosestShape
        {
            get
            {
                return _closestShape;
            }
        }

        public event EventHandler ShapeViolated;

        protected virtual void RaiseShapeViolated()
        {
            EventHandler handler = this.ShapeViolated;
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

        /// <summary>
        /// Picks the comparison from Strategy on every call, so a change of Strategy takes effect
        /// at the next full window while ClosestShape keeps its old value. The default branch
        /// serves values outside the four named members and never matches.
        /// </summary>
        private Func<double, double, bool> GetStrategyFunction()
        {
            switch (Strategy)
            {
                case ShapeStrategy.BiggerThan:
                    return (target, threshold) => target > threshold;
                case ShapeStrategy.BiggerThanOrEquals:
                    return (target, threshold) => target >= threshold;
                case ShapeStrategy.SmallerThan:
                    return (target, threshold) => target < threshold;
                case ShapeStrategy.SmallerThanOrEquals:
                    return (target, threshold) => target <= threshold;
                default:
                    return (target, threshold) => false;
            }
        }

        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }

            if (SampleIsValid(sample))
            {
                _samples.Add(sample);

                while (_samples.Count > _evaluationSize)
                {
                    _samples.RemoveAt(0);
                }

                if (_samples.Count == _evaluationSize)
                {
                    var last = _samples[_samples.Count - 1].Values[_channelNumber].Value;
                    var first = _samples[0].Values[_channelNumber].Value;
                    // Change from the oldest to the newest sample in the window; a fall of 3 gives
                    // -3.
                    var diff = last - first;

                    var strategy = GetStrategyFunction();

                    // Takes the first diff, then only a diff the strategy prefers over the current
                    // extreme: with SmallerThan and ClosestShape -3, a diff of -5 replaces it and
                    // -2 does not. The threshold is tested only on such a replacement, so the
                    // event fires once per new extreme, not once per sample. The OrEquals
                    // strategies also replace on an equal diff and can fire again.
                    if (Double.IsNaN(_closestShape) || strategy(diff, _closestShape))
                    {
                        _closestShape = diff;

                        if (strategy(_closestShape, _shapeThreshold))
                        {
                            RaiseShapeViolated();
                        }
                    }
                }
            }
        }

        protected override void Initialize()
        {
            if (_sampleRate <= 0)
            {
                throw new NotProperlyInitializedException("sample rate must be a strict postive number");
            }

            if (Double.IsNaN(_shapeThreshold))
            {
                throw new NotProperlyInitializedException("Shape threshold is mandatory.");
            }

            if (_channelNumber == -1)
            {
                throw new NotProperlyInitializedException("channel number cannot be -1");
            }

            _samples = new List<Sample>();

            _closestShape = Double.NaN;

            // Integer division: SampleRate 100 gives 51 samples, so first and last are 50 steps
            // apart; SampleRate 1 gives a one-sample window and a change of 0.
            _evaluationSize = (_sampleRate / 2) + 1;
        }
    }
}
