/*
 * Tracks a sliding window of consecutive acceptable samples for one channel and keeps the latest
 * evaluation whose window is full and in range. Any invalid or out-of-range sample empties the
 * buffer, so the window must refill from scratch. The stored evaluation is published only when
 * MeasurementIsDone is first called.
 */
using System;
using System.Linq;

using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class SignalAnalyzerEndStart : WindowSignalAnalyzerBase
    {
        /// <summary>
        /// Overwritten by each qualifying sample, so the last full, in-range window wins.
        /// </summary>
        private EvaluatedResult _endStartEvaluation;
        /// <summary>
        /// Latches the first MeasurementIsDone call.
        /// </summary>
        private bool _isDone;


        public SignalAnalyzerEndStart()
        {
        }

        #region Overrides

        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }

            //If the sample is not valid, clear the internal buffer and restart evaluation
            if (((sample.Values[ChannelNumber]).GetType() == typeof(TmpSampleValue)) && ((TmpSampleValue)sample.Values[ChannelNumber]).State != TmpSampleState.Valid || (!(sample.Values[ChannelNumber].Value >= MinimumValidValue)  || !(sample.Values[ChannelNumber].Value <= MaximumValidValue)))
            {
                // A NaN value fails both range tests, so it clears the buffer too. The exact
                // GetType comparison applies the state check only to TmpSampleValue itself, not to
                // subclasses.
                SamplesBuffer.Clear();
            }
            else  //Add value into buffer
            {
                SamplesBuffer.Add(sample.Values[ChannelNumber].Value);
            }

            //If the size of the internal buffer is greater than the cyclic buffer, remove the trailing sample value
            if (SamplesBuffer.Count() > NumberOfSamplesInWindow)
            {
                // One removal is enough because at most one value is added per call.
                SamplesBuffer.RemoveAt(0);
            }

            //Use cyclic buffer to make evaluations and check if signal is in range
            if (BufferIsFilledCompletely() && SampleIsInRange())
            {
                // Value is the window's mean. BeginIndex is EndIndex - (N - 1) * SampleInterval;
                // with N = 10, SampleInterval 2 and EndIndex 100 it is 82.
                _endStartEvaluation = new EvaluatedResult
                {
                    Name = EvaluationType.Name,
                    DisplayName = EvaluationType.Description,
                    Unit = Unit,
                    Timestamp = sample.Timestamp,
                    WindowHeight = WindowHeight,
                    WindowLength = WindowLength,
                    Value = SamplesBuffer.Average(),
                    ChannelNumber = ChannelNumber,
                    EndIndex = sample.SampleIndex,
                    BeginIndex = sample.SampleIndex - (NumberOfSamplesInWindow * SampleInterval - SampleInterval),
                    Quality = EvaluationQuality,
                    EvaluationType = EvaluationType,
                    NumberOfDecimals = NumberOfDecimals
                };
            }
        }

        /// <summary>
        /// The first call fires the stored evaluation and returns true, or defers to the base if
        /// there is none. Later calls return true without firing.
        /// </summary>
        public override bool MeasurementIsDone()
        {
            if (_isDone)
            {
                return true;
            }

            _isDone = true;
            if (_endStartEvaluation!=null)
            {
                FireEvaluationFound(_endStartEvaluation);
                return true;
            }

            return base.MeasurementIsDone();
        }
        #endregion
    }
}
