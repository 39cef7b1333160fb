/*
 * Collects incoming samples into a measurement in three phases selected by _measurementState.
 * Pre-buffering keeps a sliding window of the newest samples. Recording copies the selected
 * channel values of every sample into the measurement. Post-buffering keeps copying for a fixed
 * count and then raises MeasurementEnd once. StartRecording replays the window with negative
 * sample indexes and flushes held-back evaluated results, and StopRecording moves to
 * post-buffering. SampleInterval, Measurement and ChannelNumberToRecord must be set before
 * Initialize, which turns the buffer sizes into sample counts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class MeasurementRecorder : General.Component.ComponentBase
    {
        public delegate void MeasurementEndEventHandler();

        private Measurement _measurement;

        /// <summary>
        /// Starts at the enum's zero value until StartRecording or StopRecording assigns it.
        /// </summary>
        private MeasurementRecorderState _measurementState;
        /// <summary>
        /// The sizes and lengths use -1 for "not set"; a length left at -1 makes the post-buffer
        /// phase end on its first sample.
        /// </summary>
        private double _postBufferSize = -1;
        private int _postBufferCounter;
        private int _postBufferLength = -1;
        private double _preBufferSize = -1;
        private int _preBufferLength = -1;
        private List<Sample> _preBuffer;
        private bool _postBufferingReady;
        private List<int> _channelNumbers;
        private double _sampleInterval = double.NaN;
        private readonly List<EvaluatedResult> _preBufferEvaluations = new List<EvaluatedResult>();

        public double PostBufferSize
        {
            get { return _postBufferSize; }
            set { _postBufferSize = value; }
        }

        public double PreBufferSize
        {
            get { return _preBufferSize; }
            set { _preBufferSize = value; }
        }

        public double SampleInterval
        {
            get { return _sampleInterval; }
            set { _sampleInterval = value; }
        }

        public Measurement Measurement
        {
            set { _measurement = value; }
        }

        public List<int> ChannelNumberToRecord
        {
            get { return _channelNumbers; }
            set { _channelNumbers = value; }
        }

        public bool RecordHighFrequencySamplesBathLevelEmf { get; set; }

        public event MeasurementEndEventHandler MeasurementEnd;

        private static void ThrowException(string message)
        {
            throw new NotProperlyInitializedException(message);
        }

        private bool PreBufferIsFilledCompletely()
        {
            // Equality suffices because DoInternalWork removes the oldest entry before adding, so
            // the count never passes the length.
            return _preBuffer.Count == _preBufferLength;
        }

        private void SetBufferLengths()
        {
            // For example, a size of 4 and an interval of 0.5 give 4*0.5*100 = 200 samples; the
            // cast truncates any fraction toward zero.
            _postBufferLength = (int) (_postBufferSize*_sampleInterval*100);
            _preBufferLength = (int) (_preBufferSize*_sampleInterval*100);
        }

        public void AddSample(Sample sample)
        {
            // Maps source value positions to compact channel indexes: with channels {0, 2} and
            // three values, value 0 goes to channel 0, value 2 to channel 1, and value 1 is
            // skipped.
            void AddSampleToMeasurement(Sample subSample)
            {
                var usedChannelNumber = 0;
                var channelNumber = 0;
                foreach (var sampleValue in subSample.Values)
                {
                    if (_channelNumbers.Contains(channelNumber))
                    {
                        _measurement.AddSampleToChannel(usedChannelNumber, new ChannelSample
                        {
                            SampleIndex = subSample.SampleIndex,
                            Timestamp = subSample.Timestamp,
                            Value = sampleValue,
                            ChannelNumber = usedChannelNumber
                        });
                        usedChannelNumber++;
                    }
                    channelNumber++;
                }
            }

            // Nested high-frequency samples replace the outer sample only outside pre-buffering.
            // StartRecording replays the window before changing state, so buffered samples are
            // always stored as their outer sample.
            if (RecordHighFrequencySamplesBathLevelEmf &&
                _measurementState != MeasurementRecorderState.PreBuffering &&
                sample.Samples != null && sample.Samples.Any())
            {
                foreach (var sample250Hz in sample.Samples)
                {
                    AddSampleToMeasurement(sample250Hz);
                }
            }
            else
            {
                AddSampleToMeasurement(sample);
            }
        }

        /// <summary>
        /// Creates one channel per value of the given sample, numbered from 0, whether or not that
        /// position is listed in _channelNumbers.
        /// </summary>
        public void StartRecording(Sample sample)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"Measurement recorder StartRecording",
                CategorySource.Component, TraceEventType.Information, MlgLogger.FilterComponentData);

            var channelNumber = 0;
            foreach (var sampleValue in sample.Values)
            {
                _measurement.AddChannel(new Channel() {ChannelNumber = channelNumber, ChannelType = sampleValue.ChannelType});
                channelNumber++;
            }

            // _preBuffer is null when Initialize did not create it, which is treated as an empty
            // window.
            var preBufferArray = _preBuffer?.ToArray() ?? new Sample[0];
            if (preBufferArray.Length > 0)
            {
                var decimals = Utils.CalculateNumberOfDecimals(_sampleInterval);
                // Indexes run up to just below zero: three buffered samples at 0.1 get -0.3, -0.2
                // and -0.1. Rounding to the interval's decimals stops repeated addition from
                // drifting.
                var sampleTimeIndex = -(_preBuffer.Count * _sampleInterval);
                foreach (var presample in preBufferArray)
                {
                    presample.SampleIndex = sampleTimeIndex;
                    AddSample(presample);
                    sampleTimeIndex = sampleTimeIndex + _sampleInterval;
                    sampleTimeIndex = Math.Round(sampleTimeIndex, decimals);
                }
            }

            // Set after the replay and before flushing evaluations, so the flushed results reach
            // the measurement instead of being buffered again.
            _measurementState = MeasurementRecorderState.Recording;

            EvaluatedResult[] preBufferEvaluations = _preBufferEvaluations.ToArray();
            if (preBufferEvaluations.Length > 0)
            {
                foreach (var preBufferEvaluation in preBufferEvaluations)
                {
                    AddEvaluatedResultToChannel(preBufferEvaluation.ChannelNumber, preBufferEvaluation);
                }
            }
        }

        public void StopRecording()
        {
            MlgLogger.Instance.WriteLogEntryAssync($"Measurement recorder StopRecording",
                CategorySource.Component, TraceEventType.Information, MlgLogger.FilterComponentData);
            _measurementState = MeasurementRecorderState.PostBuffering;
        }

        public void AddCalculatedResult(CalculatedResult calulatedResult)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"Measurement recorder AddCalculatedResult {calulatedResult.Name}",
                CategorySource.Component, TraceEventType.Information, MlgLogger.FilterComponentData);

            // SingleOrDefault throws if more than one stored result shares the type id, so
            // replacing here keeps at most one per type.
            var existing = _measurement.CalulatedResults.SingleOrDefault(c =>
                c.EvaluationType.EvaluationTypeId == calulatedResult.EvaluationType.EvaluationTypeId);
            if (existing != null)
            {
                _measurement.CalulatedResults.Remove(existing);
            }

            _measurement.AddCalculatedResult(calulatedResult);
        }

        public void AddEvaluatedResultToChannel(int channelNumber, EvaluatedResult evaluatedResult)
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                $"Measurement recorder AddEvaluatedResultToChannel (Name={evaluatedResult.Name}|Value={evaluatedResult.Value}|State={evaluatedResult.State}|Quality={evaluatedResult.Quality}|BeginIndex={evaluatedResult.BeginIndex}|EndIndex={evaluatedResult.EndIndex})"
                ,
                CategorySource.Component, TraceEventType.Information, MlgLogger.FilterComponentData);

            // Held results are later added using their own ChannelNumber; the channelNumber
            // argument is not kept.
            if (_measurementState == MeasurementRecorderState.PreBuffering)
            {
                _preBufferEvaluations.Add(evaluatedResult);
            }
            else
            {
                _measurement.AddEvaluatedResultToChannel(channelNumber, evaluatedResult);
            }
        }

        /// <summary>
        /// Does nothing unless high-frequency recording is enabled.
        /// </summary>
        public void Add250HzSamples(Sample[] samples)
        {
            if (!RecordHighFrequencySamplesBathLevelEmf) return;

            foreach (var sample in samples)
            {
                foreach (var channel in _measurement.Channels)
                {
                    // Removes any sample with the same timestamp from every channel first, so the
                    // new sample replaces earlier data at that time instead of duplicating it.
                    channel.Samples.RemoveAll(s => s.Timestamp == sample.Timestamp);
                }
                AddSample(sample);
            }
        }

        public Channel[] GetChannelData()
        {
            // Returns a new array, so callers cannot add or remove channels through it.
            return _measurement.Channels.ToArray();
        }

        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }

            switch (_measurementState)
            {
                case MeasurementRecorderState.PreBuffering:
                {
                    // A zero or negative length, such as one derived from an unset size, disables
                    // the window.
                    if (_preBufferLength > 0)
                    {
                        if (PreBufferIsFilledCompletely())
                        {
                            // Drops the oldest sample, so the window holds the most recent
                            // _preBufferLength samples.
                            _preBuffer.RemoveAt(0);
                        }
                        _preBuffer.Add(sample);
                    }
                }
                    break;
                case MeasurementRecorderState.Recording:
                    AddSample(sample);
                    break;
                case MeasurementRecorderState.PostBuffering:
                {
                    // With a length of 200, exactly 200 more samples are recorded after
                    // StopRecording before the end event.
                    if (_postBufferCounter < _postBufferLength)
                    {
                        AddSample(sample);
                        _postBufferCounter++;
                    }
                    else
                    {
                        // The flag makes MeasurementEnd fire a single time even though samples
                        // keep arriving.
                        if (!_postBufferingReady)
                        {
                            if (MeasurementEnd != null) MeasurementEnd();
                            _postBufferingReady = true;
                        }
                    }
                }
                    break;
            }
        }

        protected override void Initialize()
        {
            // Fails fast if a required setting is missing. The interval is checked first because
            // SetBufferLengths needs it.
            if (double.IsNaN(_sampleInterval)) ThrowException("Measurement recorder is not properly initialized (SampleInterval is not set.).");

            if (_measurement == null) ThrowException("Measurement recorder is not properly initialized (Measurement is not set.).");

            if (_sampleInterval != -1)
            {
                SetBufferLengths();
            }
            // Any length other than -1 creates the list, including negative ones; DoInternalWork
            // still ignores those because it requires a positive length.
            if (_preBufferLength != -1)
            {
                _preBuffer = new List<Sample>();
            }
            if (_channelNumbers == null) ThrowException("Measurement recorder not properly initialized (channelnumbers).");
        }
    }
}
