using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using System;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.Components
{
    /// <summary>
    /// SignalAnalyzerStartEnd is used to find a steady value and calculate average for these values. 
    /// The process ends at the end of the measurement, when average value is fired.
    /// </summary>
    public class SignalAnalyzerStartEnd : General.Component.WindowSignalAnalyzerBase
    {
        /// <summary>
        /// This method is used when optimization is OFF.
        /// It will perform default handling of the sample in the component.
        /// </summary>
        /// <param name="sample">Sample with measured values.</param>
        /// <exception cref="ArgumentNullException">sample</exception>
        protected override void DoInternalWork(General.Sample.Sample sample)
        {
            if (null == sample)
            {
                throw new ArgumentNullException("sample");
            }

            // A sample with a non-Ok temporary state clears the window, so a window only holds
            // consecutive valid samples.
            if (sample.Values[ChannelNumber].GetType() == typeof(TmpSampleValue) && ((TmpSampleValue)sample.Values[ChannelNumber]).State != TmpSampleState.Valid)
            {
                SamplesBuffer.Clear();
            }
            else
            {
                // Values outside the valid range also restart the window.
                if (sample.Values[ChannelNumber].Value >= MinimumValidValue && sample.Values[ChannelNumber].Value <= MaximumValidValue)
                {
                    SamplesBuffer.Add(sample.Values[ChannelNumber].Value);
                }
                else
                {
                    SamplesBuffer.Clear();
                }
            }

            // The buffer holds at most NumberOfSamplesInWindow values, and the oldest is dropped
            // first.
            if (SamplesBuffer.Count() > NumberOfSamplesInWindow)
            {
                SamplesBuffer.RemoveAt(0);
            }

            // While the full window stays in range, a result is fired for every new sample, each
            // averaging the latest window.
            if (BufferIsFilledCompletely() && SampleIsInRange())
            {
                var foundResult = new EvaluatedResult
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
                    BeginIndex =
                        sample.SampleIndex
                        - ((NumberOfSamplesInWindow * SampleInterval) - SampleInterval),
                    Quality = EvaluationQuality,
                    EvaluationType = EvaluationType,
                    NumberOfDecimals = NumberOfDecimals
                };

                FireEvaluationFound(foundResult);
            }
        }
    }
}
