/*
 * Pulls the current results from the analyzer's slope observer, shape monitors and noise monitor
 * into the Flow's shared Status for each sample. It also lets callers set flags on a single
 * sample's frame.
 */
using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Components;
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    internal sealed class StatusTracker : FlowTracker
    {
        #region Properties

        public SlacAnalyzer Analyzer { get; private set; }

        #endregion

        #region Constructor

        public StatusTracker(SlacAnalyzer analyzer) : base(analyzer.Flow)
        {
            Analyzer = analyzer;
        }

        #endregion

        #region Methods

        /// <summary>
        /// These methods set flags on the frame's own Status, not on Flow.Status. Frame.Accept
        /// copies the Flow.Status flags over them, so a flag set before that sample's Accept is
        /// replaced.
        /// </summary>
        internal void TrackMaxShapeFlag(Sample sample)
        {
            Flow[sample].Status.FlagMaxShape = true;
        }

        internal void TrackMinShapeFlag(Sample sample)
        {
            Flow[sample].Status.FlagMinShape = true;
        }

        internal void TrackNoiseFlag(Sample sample)
        {
            Flow[sample].Status.FlagNoise = true;
        }

        protected override void DoInternalWork(Sample sample)
        {
            Flow.Status.BestMaxSlope = GetDouble(Analyzer.SlopeObserver.SmallestSlope);
            // With no best sample yet, BestPoint stays null; otherwise the best sample's first
            // value is used.
            Flow.Status.BestPoint = null == Analyzer.SlopeObserver.BestSample
                ? null
                : GetDouble(Analyzer.SlopeObserver.BestSample.Values[0].Value);
            Flow.Status.MaxShape = GetDouble(Analyzer.MaxShapeMonitor.ClosestShape);
            Flow.Status.MinShape = GetDouble(Analyzer.MinShapeMonitor.ClosestShape);
            Flow.Status.Noise = GetDouble(Analyzer.NoiseMonitor.MeasuredNoise);
        }

        /// <summary>
        /// NaN and infinities become null, so the export shows them as missing.
        /// </summary>
        private static double? GetDouble(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return null;
            }

            return value;
        }

        #endregion
    }
}
