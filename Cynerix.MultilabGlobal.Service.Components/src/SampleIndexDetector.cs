/*
 * Collects samples until it can map a configured Timestamp to a sample index, then reports that
 * index once as an EvaluatedResult through EvaluationFound. Every sample is buffered first. While
 * Timestamp has no value nothing else happens, and once it is set each new sample retries the
 * lookup until it succeeds. The lookup uses an exact timestamp match, or otherwise the samples
 * just before and after the timestamp passed to LinearInterpolation. CreateSampleIndexNoEvalResult
 * emits a NoCalculation result when no index was found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class SampleIndexDetector : ComponentBase
    {
        public delegate void EvaluationIsFoundEventHandler(SampleIndexDetector sender, EvaluatedResult evalutionresult);
        public event EvaluationIsFoundEventHandler EvaluationFound;

        private readonly string _detectorName;

        public EvaluationTypeEntity EvaluationType { get; set; }
        public Unit Unit { get; set; }
        public bool DrawOnGraph { get; set; }
        public int ChannelNumber { get; set; } = -1;
        public int NumberOfDecimals { get; set; } = -1;
        public long? Timestamp { get; set; }
        public int[] DisplayPositions { get; set; }
        /// <summary>
        /// Once true, DoInternalWork returns at once, so samples are no longer buffered and no
        /// second result is raised.
        /// </summary>
        public bool ResultFound { get; private set; }
        public EvaluatedResult Result { get; private set; }
        /// <summary>
        /// Holds every sample received before a result was found, and the timestamp lookup searches
        /// all of it.
        /// </summary>
        private List<Sample> _sampleBuffer;
        public EvaluatedResultQuality Quality { get; set; }

        public SampleIndexDetector(string detectorName)
        {
            _detectorName = detectorName;
            _sampleBuffer = new List<Sample>();
        }

        protected override void OnActivated()
        {
            MlgLogger.Instance.WriteLogEntryAssync("Activated SampleIndexDetector for '" + _detectorName + "'", CategorySource.Algorithm, TraceEventType.Verbose, PriorityFilter.Algorithm);
        }

        protected override void DoInternalWork(Sample sample)
        {
            if (ResultFound)
            {
                return;
            }
            // The sample is buffered before the Timestamp check, so samples that arrive before
            // Timestamp is set can still be matched later.
            _sampleBuffer.Add(sample);

            if (!Timestamp.HasValue)
            {
                return;
            }

            // A null result, for example when Timestamp lies beyond the latest buffered sample,
            // leaves ResultFound false so the next sample retries.
            var sampleIndex = FindSampleIndexForSampleTimestamp(Timestamp.Value, _detectorName);
            if (sampleIndex != null)
            {
                // The found index is stored as BeginIndex and EndIndex, and Value holds it times
                // 1000, so index 12.5 gives 12500.
                Result = new EvaluatedResult
                {
                    Name = EvaluationType.Name,
                    DisplayName = EvaluationType.Description,
                    Unit = Unit,
                    Timestamp = Timestamp.Value,
                    WindowHeight = -1,
                    WindowLength = -1,
                    Value = (sampleIndex.Value) * 1000,
                    ChannelNumber = ChannelNumber,
                    EndIndex = sampleIndex.Value,
                    BeginIndex = sampleIndex.Value,
                    Quality = Quality,
                    EvaluationType = EvaluationType,
                    NumberOfDecimals = NumberOfDecimals,
                    DrawOnGraph = DrawOnGraph,
                    DisplayPosition = -1
                };
                // The display position is set after construction because GetDisplayPosition reads
                // the result's EvaluationType.
                Result.DisplayPosition = GetDisplayPosition(Result);

                EvaluationFound?.Invoke(this, Result);
                ResultFound = true;
            }
        }

        /// <summary>
        /// For ChannelNumber and NumberOfDecimals, -1 is the unset default that this check rejects.
        /// </summary>
        protected override void Initialize()
        {
            if (EvaluationType == null)
            {
                throw new ArgumentNullException(nameof(EvaluationType));
            }
            if (Unit == null)
            {
                throw new ArgumentNullException(nameof(Unit));
            }
            if (DisplayPositions == null)
            {
                throw new ArgumentNullException(nameof(DisplayPositions));
            }
            if (ChannelNumber == -1)
            {
                throw new ArgumentOutOfRangeException(nameof(ChannelNumber));
            }
            if (NumberOfDecimals == -1)
            {
                throw new ArgumentNullException(nameof(NumberOfDecimals));
            }
        }

        public double? FindSampleIndexForSampleTimestamp(long timestamp, string resultName)
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                $"Finding SampleIndex for {resultName} (TS={timestamp})", CategorySource.Algorithm, TraceEventType.Verbose, PriorityFilter.Algorithm);

            // If several samples share the timestamp, the one buffered first wins.
            var exactMatch = _sampleBuffer.FirstOrDefault(s => s.Timestamp == timestamp);
            if (exactMatch != null)
            {
                MlgLogger.Instance.WriteLogEntryAssync(
                    $"Detected {resultName} exact SampleIndex={exactMatch.SampleIndex}|TS={exactMatch.Timestamp} for TimeStamp '{timestamp}'", CategorySource.Algorithm, TraceEventType.Information, PriorityFilter.Algorithm);
                return exactMatch.SampleIndex;
            }

            // Max and Min need a non-empty buffer. DoInternalWork always adds a sample before
            // calling this method.
            var maxTimeStamp = _sampleBuffer.Max(s => s.Timestamp);
            var minTimeStamp = _sampleBuffer.Min(s => s.Timestamp);
            // The code never extrapolates. A timestamp outside the buffered range yields null.
            if (timestamp > maxTimeStamp || timestamp < minTimeStamp)
            {
                MlgLogger.Instance.WriteLogEntryAssync(
                    $"Detection failed for {resultName}: '{timestamp}' not within the min '{minTimeStamp}' and max '{maxTimeStamp}'", CategorySource.Algorithm, TraceEventType.Information, PriorityFilter.Algorithm);
                return null;
            }

            // Both sides are non-empty here, because the timestamp is strictly inside the range
            // and has no exact match. This picks the latest earlier sample, and the next statement
            // picks the earliest later one.
            var sampleBefore =
                _sampleBuffer.Where(s => s.Timestamp < timestamp)
                    .Aggregate((aggregate, s) => aggregate.Timestamp > s.Timestamp ? aggregate : s);

            var sampleAfter =
                _sampleBuffer.Where(s => s.Timestamp > timestamp)
                                .Aggregate((aggregate, s) => aggregate.Timestamp < s.Timestamp ? aggregate : s);

            var coordinate1 = new LinearInterpolation.Coordinate(sampleBefore.Timestamp, sampleBefore.SampleIndex);
            var coordinate2 = new LinearInterpolation.Coordinate(sampleAfter.Timestamp, sampleAfter.SampleIndex);

            var value = LinearInterpolation.CalculateY(coordinate1, coordinate2, timestamp);
            MlgLogger.Instance.WriteLogEntryAssync(
                $"Detected {resultName} interpolated SampleIndex={value} for TimeStamp '{timestamp}'", CategorySource.Algorithm, TraceEventType.Information, PriorityFilter.Algorithm);
            return value;
        }

        /// <summary>
        /// Emits a placeholder result with State NoCalculation, index -1 and Value 0. ResultFound
        /// stays false, so each call raises another event and a later sample can still produce a
        /// real result.
        /// </summary>
        public void CreateSampleIndexNoEvalResult()
        {
            if (ResultFound)
            {
                return;
            }
            var evaluatedResult = new EvaluatedResult
            {
                Name = EvaluationType.Name,
                Unit = Unit,
                Timestamp = -1,
                WindowHeight = -1,
                WindowLength = -1,
                Value = 0.0,
                ChannelNumber = ChannelNumber,
                EndIndex = -1,
                BeginIndex = -1,
                Quality = Quality,
                EvaluationType = EvaluationType,
                State = ResultState.NoCalculation,
                NumberOfDecimals = NumberOfDecimals,
                DisplayName = EvaluationType.Description,
                DisplayPosition = -1
            };
            evaluatedResult.DisplayPosition = GetDisplayPosition(evaluatedResult);

            EvaluationFound?.Invoke(this, evaluatedResult);
        }

        private int GetDisplayPosition(EvaluatedResult evaluationResult)
        {
            int retVal;
            // Position is the first index of the evaluation type id in DisplayPositions. With
            // positions {7, 3, 9}, id 3 gives 1 and id 5 gives -1.
            if (DisplayPositions.Contains(evaluationResult.EvaluationType.EvaluationTypeId))
            {
                retVal = DisplayPositions.ToList().IndexOf(evaluationResult.EvaluationType.EvaluationTypeId);
            }
            else
            {
                retVal = -1;
            }
            return retVal;
        }
    }
}
