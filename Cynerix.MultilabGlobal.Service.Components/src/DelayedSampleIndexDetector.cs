/*
 * Turns a target timestamp into a sample index on one channel and publishes it once as an
 * evaluated result. The caller sets Timestamp, ChannelData and the result settings, then calls
 * TryCreateResult, and may repeat the call until the channel data covers the timestamp.
 * TryCreateResult gets an exact-match or an interpolation strategy from CreateCalculationStrategy,
 * runs it, and raises EvaluationFound with the index scaled by 1000. A private latch stops a found
 * result from being raised again. CreateSampleIndexNoEvalResult raises a NoCalculation placeholder
 * while no result has been found.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class DelayedSampleIndexDetector
    {
        public delegate void EvaluationIsFoundEventHandler(DelayedSampleIndexDetector sender, EvaluatedResult evaluatedResult);

        private interface ICalculationStrategy
        {
            double? Calculate();
        }

        private class ExactMatchStrategy : ICalculationStrategy
        {
            private readonly ChannelSample _sample;

            public ExactMatchStrategy(ChannelSample sample)
            {
                _sample = sample;
            }

            public double? Calculate()
            {
                return _sample.SampleIndex;
            }
        }

        /// <summary>
        /// Used when Timestamp lies strictly between two sample timestamps. The timestamp is the x
        /// coordinate and the sample index is the y coordinate, and the index is evaluated at the
        /// target timestamp from the two neighbouring samples.
        /// </summary>
        private class InterpolationStrategy : ICalculationStrategy
        {
            private readonly ChannelSample _sample1;
            private readonly ChannelSample _sample2;
            private readonly long _timestamp;

            public InterpolationStrategy(ChannelSample sample1, ChannelSample sample2, long timestamp)
            {
                _sample1 = sample1;
                _sample2 = sample2;
                _timestamp = timestamp;
            }

            public double? Calculate()
            {
                var point1 = new LinearInterpolation.Coordinate(_sample1.Timestamp, _sample1.SampleIndex);
                var point2 = new LinearInterpolation.Coordinate(_sample2.Timestamp, _sample2.SampleIndex);

                return LinearInterpolation.CalculateY(point1, point2, _timestamp);
            }
        }

        /// <summary>
        /// Set after a successful TryCreateResult. Later TryCreateResult calls then return true
        /// without raising anything, and CreateSampleIndexNoEvalResult does nothing. Nothing in
        /// this class clears it.
        /// </summary>
        private bool _resultFound;
         private readonly string _detectorName;

        public DelayedSampleIndexDetector(string detectorName)
        {
            _detectorName = detectorName;
        }

        public event EvaluationIsFoundEventHandler EvaluationFound;

        public int ChannelNumber { get; set; } = -1;

        public EvaluationTypeEntity EvaluationType { get; set; }

        public Unit Unit { get; set; }

        public int NumberOfDecimals { get; set; } = -1;

        public bool DrawOnGraph { get; set; }

        public int[] DisplayPositions { get; set; }

        /// <summary>
        /// long.MinValue means the timestamp is not set, and TryCreateResult returns false while it
        /// holds.
        /// </summary>
        public long Timestamp { get; set; } = long.MinValue;

        public Channel[] ChannelData { get; set; }

        /// <summary>
        /// Returns false when the timestamp or channel data is missing, the channel has no samples,
        /// the timestamp lies outside their range, or the strategy yields no value, so the caller
        /// can retry after more data arrives. EvaluationType and DisplayPositions are dereferenced
        /// when the result is built, so they must be set.
        /// </summary>
        public bool TryCreateResult()
        {
            if (_resultFound)
            {
                return true;
            }

            if (Timestamp == long.MinValue)
            {
                return false;
            }

            if (ChannelData == null)
            {
                return false;
            }

            MlgLogger.Instance.WriteLogEntryAssync($"Try creating a result for {_detectorName}", CategorySource.BusinessRule, TraceEventType.Information, PriorityFilter.Debug);
            var calculationStrategy = CreateCalculationStrategy();
            if (calculationStrategy == null)
            {
                return false;
            }

            var interpolatedX = calculationStrategy.Calculate();

            if (!interpolatedX.HasValue)
            {
                return false;
            }

            // Value holds the index times 1000, while BeginIndex and EndIndex keep it unscaled.
            // For example, an index of 12.5 gives Value 12500 and both indices 12.5.
            var eval = new EvaluatedResult
                       {
                           Name = EvaluationType.Name,
                           DisplayName = EvaluationType.Description,
                           Unit = Unit,
                           Timestamp = Timestamp,
                           WindowHeight = -1,
                           WindowLength = -1,
                           Value = interpolatedX.Value * 1000,
                           ChannelNumber = ChannelNumber,
                           EndIndex = interpolatedX.Value,
                           BeginIndex = interpolatedX.Value,
                           Quality = EvaluatedResultQuality.Undefined,
                           EvaluationType = EvaluationType,
                           NumberOfDecimals = NumberOfDecimals,
                           DrawOnGraph = DrawOnGraph,
                           DisplayPosition = -1
                       };

            eval.DisplayPosition = GetDisplayPosition(eval);
            EvaluationFound?.Invoke(this, eval);

            // The latch is set after the event. If a handler throws, the exception leaves this
            // method before the latch is set, and a later call builds and raises the result again.
            _resultFound = true;
            return true;
        }

        private ICalculationStrategy CreateCalculationStrategy()
        {
            MlgLogger.Instance.WriteLogEntryAssync($"Finding correct sample for {_detectorName} (TS={Timestamp})", CategorySource.BusinessRule, TraceEventType.Verbose, PriorityFilter.Debug);

            // The first channel with a matching ChannelNumber is used. A missing channel and an
            // empty sample list both end in null.
            var channelSamples = ChannelData.FirstOrDefault(c => c.ChannelNumber == ChannelNumber)?.Samples.ToArray();
            if (channelSamples == null || channelSamples.Length == 0)
            {
                MlgLogger.Instance.WriteLogEntryAssync($"Detection failed for {_detectorName}: no samples to analyze", CategorySource.BusinessRule, TraceEventType.Information, PriorityFilter.Debug);
                return null;
            }

            // An exact timestamp match takes precedence over interpolation, and among samples
            // sharing that timestamp the first one wins.
            var sample = channelSamples.FirstOrDefault(s => s.Timestamp == Timestamp);
            if (sample != null)
            {
                MlgLogger.Instance.WriteLogEntryAssync($"Created an {nameof(ExactMatchStrategy)} for {_detectorName} (Sample.Timestamp={sample.Timestamp}|Timestamp={Timestamp})", CategorySource.BusinessRule, TraceEventType.Information, PriorityFilter.Debug);
                return new ExactMatchStrategy(sample);
            }

            // Exact match is not found for the expected timestamp
            // Get the max and min values
            var maxValue = channelSamples.Max(s => s.Timestamp);
            var minValue = channelSamples.Min(s => s.Timestamp);

            // Expected timestamp needs to be in between the max and min value
            if (Timestamp > maxValue || Timestamp < minValue)
            {
                MlgLogger.Instance.WriteLogEntryAssync($"Detection failed for {_detectorName}: '{Timestamp}' not within the min '{minValue}' and max '{maxValue}'", CategorySource.BusinessRule, TraceEventType.Information, PriorityFilter.Debug);
                return null;
            }

            // With no exact match and Timestamp within [min, max], Timestamp is strictly above min
            // and strictly below max. Both filters therefore keep at least one sample, and
            // Aggregate, which throws on an empty sequence, always has input. sample1 is the
            // latest sample before Timestamp.
            var sample1 =
                channelSamples
                    .Where(s => s.Timestamp < Timestamp)
                    .Aggregate((aggregate, s) => aggregate.Timestamp > s.Timestamp ? aggregate : s);

            // sample2 is the earliest sample after Timestamp. For example, samples at 100, 200 and
            // 300 with Timestamp 250 give sample1 at 200 and sample2 at 300.
            var sample2 =
                channelSamples
                    .Where(s => s.Timestamp > Timestamp)
                    .Aggregate((aggregate, s) => aggregate.Timestamp < s.Timestamp ? aggregate : s);
            MlgLogger.Instance.WriteLogEntryAssync($"Created an {nameof(InterpolationStrategy)} for {_detectorName}", CategorySource.BusinessRule, TraceEventType.Information, PriorityFilter.Debug);
            return new InterpolationStrategy(sample1, sample2, Timestamp);
        }

        /// <summary>
        /// Raises a placeholder with State NoCalculation, Value 0 and -1 for timestamp and indices,
        /// unless a result was already found. It does not set the latch, so each call raises
        /// another placeholder and a later successful TryCreateResult can still publish a real
        /// result.
        /// </summary>
        public void CreateSampleIndexNoEvalResult()
        {
            if (_resultFound)
            {
                return;
            }

            var eval = new EvaluatedResult
                       {
                           Name = EvaluationType.Name,
                           Unit = Unit,
                           Timestamp = -1,
                           WindowHeight = -1,
                           WindowLength = -1,
                           Value = 0,
                           ChannelNumber = ChannelNumber,
                           EndIndex = -1,
                           BeginIndex = -1,
                           Quality = EvaluatedResultQuality.Undefined,
                           EvaluationType = EvaluationType,
                           State = ResultState.NoCalculation,
                           NumberOfDecimals = NumberOfDecimals,
                           DisplayName = EvaluationType.Description,
                           DisplayPosition = -1
                       };

            eval.DisplayPosition = GetDisplayPosition(eval);
            EvaluationFound?.Invoke(this, eval);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the type id in DisplayPositions,
        /// or -1 if it is absent. For example, {5, 8, 2} with id 8 gives 1.
        /// </summary>
        private int GetDisplayPosition(EvaluatedResult evaluationResult)
        {
            int displayPosition;

            if (DisplayPositions.Contains(evaluationResult.EvaluationType.EvaluationTypeId))
            {
                displayPosition = DisplayPositions.ToList().IndexOf(evaluationResult.EvaluationType.EvaluationTypeId);
            }
            else
            {
                displayPosition = -1;
            }

            return displayPosition;
        }
    }
}
