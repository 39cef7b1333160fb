/*
 * Decides, once per measurement window, whether a channel's signal stayed quiet enough. Leading
 * samples are skipped first. Each later valid sample is shifted into a five-slot buffer, and a
 * value derived from that buffer is appended to a growing list. The absolute differences between
 * neighbouring list entries are summed into an accumulator. When the processed-sample count
 * reaches NumberOfSeconds divided by SampleInterval, the accumulator is compared with
 * CheckmateThreshold and CheckmateMeasurementDetected fires. Initialize must run before
 * DoInternalWork, because it creates the buffer and list that DoInternalWork reads.
 */
using System;

using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class CheckmateMeasurementDetector : ComponentBase, ICheckmateMeasurementDetector
    {
        /// <summary>
        /// Receives true when the accumulated activity is at or below CheckmateThreshold, false
        /// otherwise.
        /// </summary>
        public delegate void CheckmateMeasurementDetectedEventHandler(bool detected);

        public event CheckmateMeasurementDetectedEventHandler CheckmateMeasurementDetected;

        /// <summary>
        /// The five coefficients sum to 35 (-3 + 12 + 17 + 12 - 3), which matches
        /// _normalizationCoefficient.
        /// </summary>
        private readonly int[] _filterCoefficient = new[] {-3, 12, 17, 12, -3 };
        private readonly int _normalizationCoefficient = 35;

        /// <summary>
        /// NaN marks the interval as not set, and Initialize rejects it.
        /// </summary>
        private double _sampleInterval = double.NaN;
        /// <summary>
        /// -1 marks the value as not set, and Initialize rejects it.
        /// </summary>
        private int _numberOfSeconds = -1;
        private int _numberOfSamplesDebounce = -1;

        /// <summary>
        /// Holds the five most recent valid channel values, oldest at index 0.
        /// </summary>
        private double[] _samplesBuffer;
        /// <summary>
        /// Gets one entry per valid sample and is never trimmed here, so it grows for the whole
        /// measurement.
        /// </summary>
        private System.Collections.ObjectModel.Collection<double> _samplesFilter = null;

        private double[] _samplesDifferentiated;

        /// <summary>
        /// Running sum of differences; nothing in this class resets it.
        /// </summary>
        private double _integrator;

        private int _sampleCounter;
        /// <summary>
        /// Counts the leading samples that are skipped before any processing starts.
        /// </summary>
        private int _sampleDebounceCounter;

       
        public double SampleInterval
        {
            set
            {
                _sampleInterval = value;
            }
            get
            {
                return _sampleInterval;
            }
        }

        public int NumberOfSeconds
        {
            set
            {
                _numberOfSeconds = value;
            }
            get
            {
                return _numberOfSeconds;
            }
        }

        public double CheckmateThreshold { get; set; }
        public int ChannelNumber { get; set; }
        /// <summary>
        /// Defaults to 0, in which case no samples are skipped.
        /// </summary>
        public int NumberOfSamplesDebounce { get; set; }

        #region Overrides

        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }
            // The first NumberOfSamplesDebounce calls only bump this counter, so they reach
            // neither the filter nor _sampleCounter; with 3, the fourth sample is the first one
            // processed.
            if (_sampleDebounceCounter < NumberOfSamplesDebounce)
            {
                _sampleDebounceCounter++;
                return;
            }
            // An invalid sample adds nothing to the list, but the difference, accumulation and
            // counting steps below still run for it.
            if (SampleIsValid(sample))
            {
                ExecuteLowPassFilter(sample);
            }

            // Rebuilt on every call at the list's length. The loop stops at index 1, so index 0
            // stays 0; for example, [a, b, c] gives [0, |b-a|, |c-b|].
            _samplesDifferentiated = new double[_samplesFilter.Count];
            for (int sampleCounter = (_samplesFilter.Count - 1); sampleCounter > 0; sampleCounter--)
            {
                _samplesDifferentiated[sampleCounter] = Math.Abs((_samplesFilter[sampleCounter] - _samplesFilter[(sampleCounter - 1)]));
            }

            // The whole difference array is added on every call, so earlier differences are
            // counted again on each later sample.
            foreach (double sampleDifferentiated in _samplesDifferentiated)
            {
                _integrator += sampleDifferentiated;
            }
            // Exact comparison against a double: with NumberOfSeconds 5 and SampleInterval 0.5 the
            // target is 10, reached on the eleventh processed sample. A ratio that is not whole,
            // such as 5 / 0.3, is never matched.
            if (_sampleCounter == (_numberOfSeconds / (_sampleInterval)))
            {
                if (_integrator <= CheckmateThreshold)
                {
                    FireCheckmateMeasurementDetected(true);
                }
                else
                {
                    FireCheckmateMeasurementDetected(false);
                }
            }
            // Incremented after the comparison, so the comparison sees a zero-based count.
            _sampleCounter++;
        }

        protected override void Initialize()
        {
            if (double.IsNaN(CheckmateThreshold))
            {
                throw new NotProperlyInitializedException("Checkmate measurement detector is not properly initialized (CheckmateThreshold is not set.).");
            }
            if (double.IsNaN(SampleInterval))
            {
                throw new NotProperlyInitializedException("Checkmate measurement detector is not properly initialized (SampleInterval is not set.).");
            }
            if (NumberOfSeconds == -1)
            {
                throw new NotProperlyInitializedException("Checkmate measurement detector is not properly initialized (NumberOfSeconds is not set.).");
            }
            if (NumberOfSamplesDebounce == -1)
            {
                throw new NotProperlyInitializedException("Checkmate measurement detector is not properly initialized (NumberOfSamplesDebounce is not set.).");
            }
            // Five slots, one per filter coefficient.
            _samplesBuffer = new double[5];
            _samplesFilter = new System.Collections.ObjectModel.Collection<double>(); ;
        }
        #endregion

        /// <summary>
        /// Shifts the buffer left by one slot, dropping the oldest value, then stores the new one;
        /// [a, b, c, d, e] becomes [b, c, d, e, x].
        /// </summary>
        private void ExecuteLowPassFilter(Sample sample)
        {
            for (int sampleCounter = 0; sampleCounter < (_samplesBuffer.Length - 1); sampleCounter++)
            {
                _samplesBuffer[sampleCounter] = _samplesBuffer[sampleCounter + 1];
            }
            // ChannelNumber must be a valid index into sample.Values.
            _samplesBuffer[_samplesBuffer.Length - 1] = sample.Values[ChannelNumber].Value;
            // The returned value is discarded; only the entry appended to _samplesFilter is used
            // later.
            CalculateFilteredValue();
        }

        private double CalculateFilteredValue()
        {
            double filteredValue = 0;
            foreach (double value in _samplesBuffer)
            {
                filteredValue = value * _filterCoefficient[0];
            }
            // The list receives the value before division; only the return value is divided by
            // _normalizationCoefficient.
            _samplesFilter.Add(filteredValue);
            return filteredValue / _normalizationCoefficient;
        }

        private void FireCheckmateMeasurementDetected(bool checkmateMeasurement)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            var handler = CheckmateMeasurementDetected;
            if (handler != null)
            {
                handler(checkmateMeasurement);
            }
        }

        /// <summary>
        /// A sample is rejected if it is a TmpSampleValue in a non-Valid state or has a NaN value;
        /// otherwise the channel's ChannelIsValid flag decides.
        /// </summary>
        private bool SampleIsValid(Sample sample)
        {
            if ((sample.Values[ChannelNumber] is General.Sample.TmpSampleValue) && ((General.Sample.TmpSampleValue)sample.Values[ChannelNumber]).State != TmpSampleState.Valid)
            {
                return false;
            }
            if (double.IsNaN(sample.Values[ChannelNumber].Value))
            {
                return false;
            }
            return sample.Values[ChannelNumber].ChannelIsValid;
        }
    }
}
