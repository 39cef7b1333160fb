/*
 * Collects every sample of a measurement and, once the measurement is done, searches one channel
 * for a flat stretch of the waveform and reports it as an evaluation result. DoInternalWork only
 * buffers samples. MeasurementIsDone copies the window settings from the base class into fields,
 * runs DoBestAreaWindow and, on a valid result, logs it, fills in the evaluation metadata,
 * rescales the indices and calls FireEvaluationFound. DoBestAreaWindow narrows the search in
 * stages on derivatives computed by Smooth: a start found with FindFirstWindow, then an end, a
 * region of interest bounded by slope limits, and a noise check, before FindBestAreaWindow runs on
 * the smoothed waveform. All positions inside the search are indices into the buffered sample
 * list.
 */
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.iM2.Logging;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class SignalBestAreaAnalyser : WindowSignalAnalyzerBase
    {
        /// <summary>
        /// Result of a window search: Found tells whether a window passed, Value holds the mean
        /// over the window, BeginsAtIdx and EndsAtIdx are inclusive indices into the searched
        /// series, and Quality is set only by FindBestAreaWindow, where it ranges from 1 to 4.
        /// </summary>
        private class WindowDetection
        {
            public bool Found { get; set; }

            public double Value { get; set; }

            public int BeginsAtIdx { get; set; }

            public int EndsAtIdx { get; set; }

            public int Quality { get; set; }
        }

        #region Members

        /// <summary>
        /// These five fields are refreshed from the base-class settings by SetEvaluationParameters
        /// at the start of every MeasurementIsDone call, so DoBestAreaWindow works on the settings
        /// current at that moment.
        /// </summary>
        private int _sampleRate;
        private int _channel;
        private double _plateauWidth;
        private double _plateauHeight;
        private double _startValue;
        /// <summary>
        /// Every sample received since construction, in arrival order; all indices used by the
        /// search refer to this list.
        /// </summary>
        private Collection<General.Sample.Sample> _samples;
        #endregion Members

        #region Constants

        /// <summary>
        /// Method can give good results only if the waveform has more samples available!
        /// </summary>
        public const int MIN_WAVEFORM_SAMPLES = 20;/* at least! */

        /// <summary>
        /// Start search: windows of 7 derivative samples whose spread is below 3 and whose mean
        /// exceeds -8; the search keeps moving on while a found window's mean is above 4.
        /// </summary>
        private const int BEGIN_SLOPE_SAMPLES = 7;
        private const double BEGIN_SLOPE_SMOOTHNESS = 3;
        private const double BEGIN_SLOPE_MIN_RISE = -8;
        private const double BEGIN_SLOPE_MAX_RISE = +4;

        /// <summary>
        /// End search: windows of 10 derivative samples with spread below 1 and mean above -3; the
        /// last such window found gives the provisional end.
        /// </summary>
        private const int END_SLOPE_SAMPLES = 10;
        private const double END_SLOPE_SMOOTHNESS = 1;
        private const double END_SLOPE_MIN_RISE = -3;

        /// <summary>
        /// The lowest derivative within 10 samples after the start, clamped into the range -1.5 to
        /// -0.2, becomes the reference slope used by both bend-down checks.
        /// </summary>
        private const int REFERENCE_SLOPE_SAMPLES = 10;
        private const double REFERENCE_SLOPE_MAX_RISE = -0.2;
        private const double REFERENCE_SLOPE_MIN_RISE = -1.5;

        /// <summary>
        /// The region of interest begins at the first derivative sample at or below this value; the
        /// strict checks run only if that lies within 25 samples of the start.
        /// </summary>
        private const double ROI_START_MAX_SLOPE = +0.1;

        private const int ROI_STARTS_WITHIN_FIRST_SAMPLES = 25;

        /// <summary>
        /// Strict limits, checked up to 25 samples after the start: a derivative above +2 ends the
        /// region at once, one below -3 only beyond sample 8, and one more than 0.6 below the
        /// reference slope only beyond sample 15.
        /// </summary>
        private const double ROI_STRICT_MAX_SLOPE = +2;
        private const double ROI_STRICT_MIN_SLOPE = -3;
        private const int ROI_STRICT_MIN_SLOPE_START_SAMPLE = 8;

        private const double ROI_STRICT_BEND_DOWN = -0.6;
        private const int ROI_STRICT_BEND_DOWN_SAMPLE = 15;

        /// <summary>
        /// Loose limits, used after sample 25 when the strict scan found no end: a derivative above
        /// +0.8, below -0.7 or more than 0.5 below the reference slope ends the region.
        /// </summary>
        private const double ROI_LOOSE_MAX_SLOPE = +0.8;
        private const double ROI_LOOSE_MIN_SLOPE = -0.7;
        private const double ROI_LOOSE_BEND_DOWN = -0.5;

        /// <summary>
        /// The raw value two samples before the region end may exceed the minimum valid value by at
        /// most 800; otherwise no result is produced.
        /// </summary>
        private const double MAX_WAVEFORM_END = 800;
        private const int MAX_WAVEFORM_END_AT = -2;

        /// <summary>
        /// Upper limit for the mean absolute derivative over the region of interest.
        /// </summary>
        private const double MAX_WAVEFORM_NOISE = 1.1;
        #endregion Constants

        /// <summary>
        /// Delay in seconds
        /// </summary>
        public double EvaluationDelay { get; set; }

        /// <summary>
        /// ctor.
        /// </summary>
        public SignalBestAreaAnalyser()
        {
            _samples = new Collection<General.Sample.Sample>();
        }

        /// <summary>
        /// DoInternalWork: collects the samples of the waveform.
        /// On finalization, generation of best area window will be started.
        /// </summary>
        /// <param name="sample">The new sample.</param>
        protected override void DoInternalWork(General.Sample.Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException("sample");
            }

            // Only buffers the sample; all evaluation waits until MeasurementIsDone.
            _samples.Add(sample);
        }

        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        /// <returns></returns>
        public override bool MeasurementIsDone()
        {
            // Must run first, because DoBestAreaWindow reads only the fields filled here.
            SetEvaluationParameters();

            var result = DoBestAreaWindow();


            // A null or non-valid result falls through to the base implementation, and no event is
            // fired.
            if (result != null && result.State == General.State.ResultState.Valid)
            {
                MlgLogger.Instance.WriteLogEntryAssync(
                    String.Format(
                        "Best Area Window [Result: {0}; BeginIndex: {1}; EndIndex: {2};]",
                        result.Value,
                        result.BeginIndex,
                        result.EndIndex),
                    CategorySource.ExperimentInternally,
                    TraceEventType.Information,
                    PriorityFilter.PrioExternalInfoFilter);

                result.EvaluationType = EvaluationType;
                result.EvaluationTypeId = EvaluationType.EvaluationTypeId;
                result.Name = EvaluationType.Name;
                result.DisplayName = EvaluationType.Description;
                result.Unit = Unit;
                // Set BeginIndex and EndIndex to hardware-specific sample index:
                result.BeginIndex = ((result.BeginIndex / 10d)) + _samples.First().SampleIndex;
                // Same conversion as for BeginIndex: the buffer index is divided by 10 and offset
                // by the SampleIndex of the first buffered sample, so buffer index 120 with a
                // first SampleIndex of 500 becomes 512.
                result.EndIndex = ((result.EndIndex / 10d)) + _samples.First().SampleIndex;
                // Returns true only after the event has been raised for a valid result.
                FireEvaluationFound(result);
                return true;
            }
            return base.MeasurementIsDone();
        }

        /// <summary>
        /// Sets the evaluation parameters.
        /// </summary>
        private void SetEvaluationParameters()
        {
            // Truncates the reciprocal: an interval of 0.1 s gives 10, 0.3 s gives 3, and any
            // interval above one second gives 0, which DoBestAreaWindow rejects.
            _sampleRate = (int)(1 / SampleInterval);
            _channel = ChannelNumber;
            _plateauWidth = WindowLength;
            _plateauHeight = WindowHeight;
            _startValue = MinimumValidValue;
        }

        /// <summary>
        /// Do the best area window calculation.
        /// </summary>
        /// <returns></returns>
        private EvaluatedResult DoBestAreaWindow()
        {
            // Starts in the error state; only the two plateau branches at the end switch it to
            // Valid, so every early exit returns an error result.
            var result = new EvaluatedResult() { State = General.State.ResultState.Error };

            int eof = this._samples.Count - 1;

            // Rejects an empty buffer, a non-positive rate and a channel index outside the value
            // list of the first sample.
            if ((this._samples.Count == 0) || (this._sampleRate <= 0) || (this._channel < 0) || (this._channel >= this._samples[0].Values.Count))
            {
                return result;
            }

            // Converts the delay in seconds to a sample index, e.g. 0.5 s at 10 samples per second
            // skips the first 5 samples; more than 20 samples must remain after that index.
            int startWithIdx = (int)Math.Round(this.EvaluationDelay * this._sampleRate);
            if (this._samples.Count <= (startWithIdx + SignalBestAreaAnalyser.MIN_WAVEFORM_SAMPLES))
            {
                return result; /* too short */
            }

            // Despite its name this list holds the unfiltered channel values; every filtered
            // series below is derived from it by Smooth.
            var smoothedSamples = new Collection<double>();
            foreach (General.Sample.Sample sample in this._samples)
            {
                smoothedSamples.Add(sample.Values[this._channel].Value);
            }
            // Five-point first derivative, in units per sample step, used for locating the start
            // and the end.
            Collection<double> derivationSamples = this.Smooth(samplesInBuffer: smoothedSamples, smoothFactor: 1, derivDegree: 1);

            Trace.WriteLine("Waveform: " + startWithIdx + ".." + eof);

            // Each pass finds the first flat 7-sample derivative window from the current search
            // position. If its mean is still above BEGIN_SLOPE_MAX_RISE the search resumes at that
            // window's end; otherwise the loop stops with that window's begin as the start. For
            // example, a window 10..16 with mean 6 followed by a window 16..22 with mean 2 gives a
            // start at 16. If a later pass finds nothing, the last recorded begin is kept.
            WindowDetection bestAreaBegin = new WindowDetection();
            WindowDetection bestAreaBeginSearch = new WindowDetection();
            bestAreaBeginSearch.BeginsAtIdx = startWithIdx;
            bestAreaBeginSearch.EndsAtIdx = eof;
            bestAreaBeginSearch.Value = 5;
            do
            {
                WindowDetection slope = FindFirstWindow(
                    derivationSamples,
                    bestAreaBeginSearch.BeginsAtIdx,
                    bestAreaBeginSearch.EndsAtIdx,
                    SignalBestAreaAnalyser.BEGIN_SLOPE_SAMPLES,
                    SignalBestAreaAnalyser.BEGIN_SLOPE_SMOOTHNESS,
                    SignalBestAreaAnalyser.BEGIN_SLOPE_MIN_RISE);
                if (!slope.Found)
                {
                    break;
                }
                bestAreaBegin.BeginsAtIdx = slope.BeginsAtIdx;
                bestAreaBegin.Found = true;
                bestAreaBeginSearch.Value = slope.Value;
                bestAreaBeginSearch.BeginsAtIdx = slope.EndsAtIdx;
            }
            while (bestAreaBeginSearch.Value > SignalBestAreaAnalyser.BEGIN_SLOPE_MAX_RISE);

            if (bestAreaBegin.Found)
            {
                Trace.WriteLine("bestAreaBegin: " + bestAreaBegin.BeginsAtIdx);

                // The end search restarts at the delay index rather than at the found start and
                // advances one sample past each found window's begin. It therefore walks through
                // every qualifying window and keeps the end of the last one found before the
                // search position reaches END_SLOPE_SAMPLES before the buffer end.
                WindowDetection bestAreaEnd = new WindowDetection();
                bestAreaBeginSearch = new WindowDetection();
                bestAreaBeginSearch.BeginsAtIdx = startWithIdx;
                bestAreaBeginSearch.EndsAtIdx = eof - SignalBestAreaAnalyser.END_SLOPE_SAMPLES;
                do
                {
                    WindowDetection slope = FindFirstWindow(
                        derivationSamples,
                        bestAreaBeginSearch.BeginsAtIdx,
                        eof,
                        SignalBestAreaAnalyser.END_SLOPE_SAMPLES,
                        SignalBestAreaAnalyser.END_SLOPE_SMOOTHNESS,
                        SignalBestAreaAnalyser.END_SLOPE_MIN_RISE);
                    if (!slope.Found)
                    {
                        break;
                    }
                    bestAreaEnd.EndsAtIdx = slope.EndsAtIdx;
                    bestAreaEnd.Found = true;
                    bestAreaBeginSearch.BeginsAtIdx = slope.BeginsAtIdx + 1;
                }
                while (bestAreaBeginSearch.BeginsAtIdx < bestAreaBeginSearch.EndsAtIdx);

                if (bestAreaEnd.Found)
                {
                    Trace.WriteLine("bestAreaEnd: " + bestAreaEnd.EndsAtIdx);

                    // From here on the derivative uses the wider seven-point filter instead of the
                    // five-point one used for the start and end searches.
                    derivationSamples = this.Smooth(samplesInBuffer: smoothedSamples, smoothFactor: 2, derivDegree: 1);

                    // Each derivative is clamped into [-1.5, -0.2] and the minimum is kept, so the
                    // result lies in that range; derivatives -0.1, -0.8 and 0.5 clamp to -0.2,
                    // -0.8 and -0.2, giving -0.8.
                    double referenceSlope = double.PositiveInfinity;
                    for (int idx = bestAreaBegin.BeginsAtIdx; idx <= Math.Min(bestAreaBegin.BeginsAtIdx + SignalBestAreaAnalyser.REFERENCE_SLOPE_SAMPLES, eof); idx++)
                    {
                        referenceSlope = Math.Min(referenceSlope, Math.Min(Math.Max(derivationSamples[idx], SignalBestAreaAnalyser.REFERENCE_SLOPE_MIN_RISE), SignalBestAreaAnalyser.REFERENCE_SLOPE_MAX_RISE));
                    }
                    Trace.WriteLine("referenceSlope: " + referenceSlope);

                    // Both bounds start at the provisional end so that a later comparison can tell
                    // whether the strict scan moved the end.
                    WindowDetection regionOfInterest = new WindowDetection();
                    regionOfInterest.BeginsAtIdx = bestAreaEnd.EndsAtIdx;
                    regionOfInterest.EndsAtIdx = bestAreaEnd.EndsAtIdx;
                    // The loop bound is the field being assigned, so the first derivative sample
                    // at or below ROI_START_MAX_SLOPE both sets the begin and ends the loop; if
                    // none qualifies, the begin stays at the provisional end.
                    for (int idx = bestAreaBegin.BeginsAtIdx; idx <= regionOfInterest.BeginsAtIdx; idx++)
                    {
                        if (derivationSamples[idx] <= SignalBestAreaAnalyser.ROI_START_MAX_SLOPE)
                        {
                            regionOfInterest.BeginsAtIdx = idx;
                        }
                    }
                    // The strict scan runs only when the region begins within
                    // ROI_STARTS_WITHIN_FIRST_SAMPLES of the start; otherwise no result is
                    // produced.
                    if (regionOfInterest.BeginsAtIdx <= bestAreaBegin.BeginsAtIdx + SignalBestAreaAnalyser.ROI_STARTS_WITHIN_FIRST_SAMPLES)
                    {
                        // The first sample that breaks any strict limit becomes the new end, and
                        // the scan stops there.
                        for (int idx = regionOfInterest.BeginsAtIdx; idx <= Math.Min(bestAreaBegin.BeginsAtIdx + SignalBestAreaAnalyser.ROI_STARTS_WITHIN_FIRST_SAMPLES, eof); idx++)
                        {
                            if (
                                (derivationSamples[idx] > SignalBestAreaAnalyser.ROI_STRICT_MAX_SLOPE) ||
                                ((idx > bestAreaBegin.BeginsAtIdx + SignalBestAreaAnalyser.ROI_STRICT_MIN_SLOPE_START_SAMPLE) && (derivationSamples[idx] < SignalBestAreaAnalyser.ROI_STRICT_MIN_SLOPE)) ||
                                ((idx > bestAreaBegin.BeginsAtIdx + SignalBestAreaAnalyser.ROI_STRICT_BEND_DOWN_SAMPLE) && (derivationSamples[idx] < (referenceSlope + SignalBestAreaAnalyser.ROI_STRICT_BEND_DOWN)))
                            )
                            {
                                bestAreaEnd.EndsAtIdx = idx;
                                break;
                            }
                        }
                        Trace.WriteLine("ROI_STRICT bestAreaEnd: " + bestAreaEnd.EndsAtIdx);

                        // An unchanged end means no strict limit was broken. The loose limits are
                        // then applied from the first sample after the strict range up to, but
                        // excluding, the provisional end.
                        if (regionOfInterest.EndsAtIdx == bestAreaEnd.EndsAtIdx)
                        {/* no sign of plateau in STRICT range */
                            for (int idx = bestAreaBegin.BeginsAtIdx + SignalBestAreaAnalyser.ROI_STARTS_WITHIN_FIRST_SAMPLES + 1; idx < bestAreaEnd.EndsAtIdx; idx++)
                            {
                                if ((derivationSamples[idx] > SignalBestAreaAnalyser.ROI_LOOSE_MAX_SLOPE) || (derivationSamples[idx] < SignalBestAreaAnalyser.ROI_LOOSE_MIN_SLOPE) || (derivationSamples[idx] < (referenceSlope + SignalBestAreaAnalyser.ROI_LOOSE_BEND_DOWN)))
                                {
                                    bestAreaEnd.EndsAtIdx = idx;
                                    break;
                                }
                            }
                            Trace.WriteLine("ROI_LOOSE bestAreaEnd: " + bestAreaEnd.EndsAtIdx);
                        }

                        // From here the region starts at the found start, not at the first flat
                        // derivative sample located above.
                        regionOfInterest.BeginsAtIdx = bestAreaBegin.BeginsAtIdx;
                        regionOfInterest.EndsAtIdx = bestAreaEnd.EndsAtIdx;
                        Trace.WriteLine("ROI: " + regionOfInterest.BeginsAtIdx + "..." + regionOfInterest.EndsAtIdx);
                        // MAX_WAVEFORM_END_AT is a negative offset, so this reads the raw value
                        // two samples before the region end and compares its rise over _startValue
                        // with MAX_WAVEFORM_END.
                        if ((smoothedSamples[regionOfInterest.EndsAtIdx + SignalBestAreaAnalyser.MAX_WAVEFORM_END_AT] - this._startValue) <= SignalBestAreaAnalyser.MAX_WAVEFORM_END)
                        {
                            // Plateau width in seconds converted to samples, e.g. 1.5 s at 10
                            // samples per second gives 15; the region must be strictly longer than
                            // that.
                            int windowSize = (int)Math.Round(this._plateauWidth * this._sampleRate);
                            if ((regionOfInterest.EndsAtIdx - regionOfInterest.BeginsAtIdx) > windowSize)
                            {
                                // Mean absolute seven-point derivative over the region, excluding
                                // the end sample.
                                double averageNoise = 0;
                                for (int idx = regionOfInterest.BeginsAtIdx; idx < regionOfInterest.EndsAtIdx; idx++)
                                {
                                    averageNoise += Math.Abs(derivationSamples[idx]);
                                }
                                averageNoise /= (regionOfInterest.EndsAtIdx - regionOfInterest.BeginsAtIdx);
                                if (averageNoise <= SignalBestAreaAnalyser.MAX_WAVEFORM_NOISE)
                                {
                                    // The plateau itself is searched on the 13-point smoothed
                                    // waveform rather than on a derivative.
                                    Collection<double> smoothedWaveform = this.Smooth(samplesInBuffer: smoothedSamples, smoothFactor: 5, derivDegree: 0);
                                    WindowDetection plateau = this.FindBestAreaWindow(
                                        smoothedWaveform,
                                        regionOfInterest.BeginsAtIdx,
                                        regionOfInterest.EndsAtIdx,
                                        windowSize,
                                        this._plateauHeight,
                                        this._startValue);
                                    if (plateau.Found)
                                    {
                                        // Quality 1 to 3 takes the plateau's mean as the result
                                        // value.
                                        if (plateau.Quality <= 3)
                                        {
                                            result.BeginIndex = plateau.BeginsAtIdx;
                                            result.EndIndex = plateau.EndsAtIdx;
                                            result.ChannelNumber = this._channel;
                                            result.Quality = (General.Result.EvaluatedResultQuality)plateau.Quality;
                                            result.State = General.State.ResultState.Valid;
                                            // The timestamp is taken from the buffered sample at
                                            // the window end.
                                            result.Timestamp = this._samples[plateau.EndsAtIdx].Timestamp;
                                            result.Value = plateau.Value;
                                            result.WindowHeight = this._plateauHeight;
                                            result.WindowLength = this._plateauWidth;
                                        }
                                        else if ((plateau.Quality >= 4) && (smoothedSamples[regionOfInterest.EndsAtIdx - 1] > this._startValue))
                                        {
                                            // For quality 4 a result is still reported when the
                                            // raw value just before the region end lies above
                                            // _startValue. The window end moves back one sample,
                                            // the raw value there becomes the result value, and
                                            // the quality is fixed to QualityFour.
                                            plateau.EndsAtIdx -= 1;
                                            result.BeginIndex = plateau.BeginsAtIdx;
                                            result.EndIndex = plateau.EndsAtIdx;
                                            result.ChannelNumber = this._channel;
                                            result.Quality = General.Result.EvaluatedResultQuality.QualityFour;
                                            result.State = General.State.ResultState.Valid;
                                            result.Timestamp = this._samples[plateau.EndsAtIdx].Timestamp;
                                            result.Value = smoothedSamples[plateau.EndsAtIdx];
                                            result.WindowHeight = this._plateauHeight;
                                            result.WindowLength = this._plateauWidth;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Smooths the data.
        /// </summary>
        /// <param name="samplesInBuffer">DArray of Values from Position 0 to Fill - 1</param>
        /// <param name="smoothFactor">Value between 1 and 5</param>
        /// <param name="derivDegree">Value between 0 and 2</param>
        /// <returns></returns>
        private Collection<double> Smooth(Collection<double> samplesInBuffer, int smoothFactor, int derivDegree)
        {
            // The output has the input's length and stays all zeros if smoothFactor or derivDegree
            // is out of range.
            var outval = new Collection<double>();
            for (int i = 0; i < samplesInBuffer.Count; i++)
            {
                outval.Add(0);
            }

            // Indexed by derivative degree, then smoothFactor - 1, then position; rows are padded
            // with zeros to 13 entries, and only the first filterLength entries are read.
            int[,,] coeff = { { { -3, 12, 17, 12, -3, 0, 0, 0, 0, 0, 0, 0, 0 }, /* Smooth = 1,1 = Filter(Polynom2=3) */
                { -2, 3, 6, 7, 6, 3, -2, 0, 0, 0, 0, 0, 0 }, /* Smooth = 2,1 = Filter(Polynom2=5) */
                { -21, 14, 39, 54, 59, 54, 39, 14, -21, 0, 0, 0, 0 }, /* Smooth = 3,1 = Filter(Polynom2=7) */
                { -36, 9, 44, 69, 84, 89, 84, 69, 44, 9, -36, 0, 0 }, /* Smooth = 4,1 = Filter(Polynom2=9) */
                { -11, 0, 9, 16, 21, 24, 25, 24, 21, 16, 9, 0, -11 } /* Smooth = 5,1 = Filter(Polynom2=11) */
            }, { { -2, -1, 0, 1, 2, 0, 0, 0, 0, 0, 0, 0, 0 }, /* Smooth = 1,2 = Derivation(Polynom2=3) */
                { -3, -2, -1, 0, 1, 2, 3, 0, 0, 0, 0, 0, 0 }, /* Smooth = 2,2 = Derivation(Polynom2=5) */
                { -4, -3, -2, -1, 0, 1, 2, 3, 4, 0, 0, 0, 0 }, /* Smooth = 3,2 = Derivation(Polynom2=7) */
                { -5, -4, -3, -2, -1, 0, 1, 2, 3, 4, 5, 0, 0 }, /* Smooth = 4,2 = Derivation(Polynom2=9) */
                { -6, -5, -4, -3, -2, -1, 0, 1, 2, 3, 4, 5, 6 } /* Smooth = 5,2 = Derivation(Polynom2=11) */
            }, { { 2, -1, -2, -1, 2, 0, 0, 0, 0, 0, 0, 0, 0 }, /* Smooth = 1,3 = Derivation2(Polynom2=3) */
                { 5, 0, -3, -4, -3, 0, 5, 0, 0, 0, 0, 0, 0 }, /* Smooth = 2,3 = Derivation2(Polynom2=5) */
                { 28, 7, -8, -17, -20, -17, -8, 7, 28, 0, 0, 0, 0 }, /* Smooth = 3,3 = Derivation2(Polynom2=7) */
                { 15, 6, -1, -6, -9, -10, -9, -6, -1, 6, 15, 0, 0 }, /* Smooth = 4,3 = Derivation2(Polynom2=9) */
                { 22, 11, 2, -5, -10, -13, -14, -13, -10, -5, 2, 11, 22 } /* Smooth = 5,3 = Derivation2(Polynom2=11) */
            } };

            // Normaliser for each coefficient row, picked with the same two indices.
            int[,] divisor = { { 35, 21, 231, 429, 143 }, /* Smooth = 1..5, Deriv = 0 */
                { 10, 28, 60, 110, 182 }, /* Smooth = 1..5, Deriv = 1 */
                { 7, 42, 462, 429, 1001 } /* Smooth = 1..5, Deriv = 2 */
            };

            if ((smoothFactor >= 1) && (smoothFactor <= 5) && (derivDegree >= 0) && (derivDegree <= 2))
            {
                // smoothFactor 1 gives a 5-point filter with n0 = 2, and smoothFactor 5 gives 13
                // points with n0 = 6.
                int filterLength = (2 * smoothFactor) + 3;
                int n0 = (filterLength - 1) / 2;

                // Each output position where the full filter fits is the weighted sum of itself
                // and the n0 samples on either side, divided by the row's divisor; no scaling by
                // the sample interval is applied.
                for (int idx1 = n0; idx1 <= samplesInBuffer.Count - n0 - 1; idx1++)
                {
                    double fsum = 0;
                    for (int idx2 = 0; idx2 <= filterLength - 1; idx2++)
                    {
                        double value = samplesInBuffer[idx1 - n0 + idx2];
                        fsum += value * coeff[derivDegree, smoothFactor - 1, idx2];
                    }
                    outval[idx1] = fsum / divisor[derivDegree, smoothFactor - 1];
                }

                // The n0 positions at each edge, which the filter cannot reach, are filled outward
                // with the nearest computed value. For 10 samples and n0 = 2, values are computed
                // at 2..7; positions 1 and 0 then copy position 2, and positions 8 and 9 copy
                // position 7.
                int targetBegin = n0 - 1;
                int targetEnd = samplesInBuffer.Count - n0;
                for (int idx1 = 1; idx1 <= n0; idx1++)
                {
                    outval[targetBegin] = outval[targetBegin + 1];
                    outval[targetEnd] = outval[targetEnd - 1];

                    targetBegin -= 1;
                    targetEnd += 1;
                }
            }

            return outval;
        }

        /// <summary>
        /// Finds the first window.
        /// </summary>
        /// <param name="samples">The samples.</param>
        /// <param name="fromSample">From sample.</param>
        /// <param name="toSample">To sample.</param>
        /// <param name="plateauSamples">The plateau samples.</param>
        /// <param name="plateauHeight">Height of the plateau.</param>
        /// <param name="threshold">The threshold.</param>
        /// <returns></returns>
        private WindowDetection FindFirstWindow(Collection<double> samples, int fromSample, int toSample, int plateauSamples, double plateauHeight, double threshold)
        {
            // Slides a window of plateauSamples positions forward one index at a time, keeping it
            // within toSample. Returns the first window that CheckWindowHeight accepts, or an
            // unfound result if none qualifies or the range is shorter than the window.
            var win = new WindowDetection();
            for (int iFrom = fromSample; !win.Found && iFrom <= toSample - plateauSamples + 1; iFrom++)
            {
                int iTo = iFrom + plateauSamples - 1;
                win = this.CheckWindowHeight(samples, iFrom, iTo, plateauHeight, threshold);
            }
            return win;
        }

        /// <summary>
        /// Checks the height of the window.
        /// </summary>
        /// <param name="samples">The samples.</param>
        /// <param name="fromSample">From sample.</param>
        /// <param name="toSample">To sample.</param>
        /// <param name="plateauHeight">Height of the plateau.</param>
        /// <param name="threshold">The threshold.</param>
        /// <returns></returns>
        private WindowDetection CheckWindowHeight(Collection<double> samples, int fromSample, int toSample, double plateauHeight, double threshold)
        {
            // Accepts the window when its spread max - min is below plateauHeight and its mean is
            // above threshold; the mean is stored as Value.
            WindowDetection window = new WindowDetection();
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            double sum = 0;

            for (int idx = fromSample; idx <= toSample; idx++)
            {
                var value = samples[idx];
                min = Math.Min(min, value);
                max = Math.Max(max, value);
                sum += value;
            }

            // For a single-sample window the sum already equals the mean, so no division is
            // needed.
            if (toSample > fromSample)
            {
                sum /= (toSample - fromSample + 1);
            }

            // An infinite min or max means the window was empty or held an infinite value, and
            // such a window is never accepted.
            if (!double.IsInfinity(max) && !double.IsInfinity(min) && ((max - min) < plateauHeight) && (sum > threshold))
            {
                window.Found = true;
                window.Value = sum;
                window.BeginsAtIdx = fromSample;
                window.EndsAtIdx = toSample;
            }
            return window;
        }

        /// <summary>
        /// Finds the best area window.
        /// </summary>
        /// <param name="samples">The samples.</param>
        /// <param name="fromSample">From sample.</param>
        /// <param name="toSample">To sample.</param>
        /// <param name="plateauSamples">The plateau samples.</param>
        /// <param name="plateauHeight">Height of the plateau.</param>
        /// <param name="threshold">The threshold.</param>
        /// <returns></returns>
        private WindowDetection FindBestAreaWindow(Collection<double> samples, int fromSample, int toSample, int plateauSamples, double plateauHeight, double threshold)
        {
            // Examines every window of plateauSamples positions in the range and tracks the
            // smallest spread seen so far over all windows, including those whose mean is not
            // above threshold.
            WindowDetection window = new WindowDetection();
            double height = double.PositiveInfinity;
            for (int iFrom = fromSample; iFrom <= toSample - plateauSamples + 1; iFrom++)
            {
                int iTo = iFrom + plateauSamples - 1;
                double min = double.PositiveInfinity;
                double max = double.NegativeInfinity;
                double sum = 0;
                for (int idx = iFrom; idx <= iTo; idx++)
                {
                    var value = samples[idx];
                    min = Math.Min(min, value);
                    max = Math.Max(max, value);
                    sum += value;
                }

                if (iTo > iFrom)
                {
                    sum /= iTo - iFrom + 1;
                }

                bool changed = false;
                if (!double.IsInfinity(max) && !double.IsInfinity(min))
                {
                    double wndHeight = max - min;
                    if (wndHeight < height)
                    {
                        height = wndHeight;
                        changed = true;
                    }

                    // A window is stored only when it sets a new, strictly smaller spread and its
                    // mean is above threshold. As a result, a flatter window below the threshold
                    // blocks every later window of equal or larger spread.
                    if (changed && (sum > threshold))
                    {
                        window.BeginsAtIdx = iFrom;
                        window.EndsAtIdx = iTo;
                        window.Found = true;
                        window.Value = sum;
                        // Quality grows with the spread relative to plateauHeight: a spread of 5
                        // with height 2 gives 2.5, floored to 2, plus 1 gives 3. The clamp to 3.9
                        // caps the result at 4, so it is always between 1 and 4.
                        double quality = Math.Max(0, Math.Min(height / plateauHeight, 3.9));
                        window.Quality = (int)Math.Floor(quality) + 1;
                    }
                }
            }
            return window;
        }
    }
}
