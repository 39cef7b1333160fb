using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.Components.Tests
{
    public class ComponentTests
    {
        /// <summary>
        /// SampleIndex is index * 0.1, matching a 0.1 s interval. Timestamp is the bare index.
        /// </summary>
        private static Sample Tmp(double value, int index = 0, TmpSampleState state = TmpSampleState.Valid)
        {
            var tmp = (TmpSampleValue)SampleValue.NewInstance(ChannelType.Tmp);
            tmp.ChannelIsValid = true;
            tmp.State = state;
            tmp.Value = value;
            var sample = new Sample { SampleIndex = index * 0.1, Timestamp = index };
            sample.Values.Add(tmp);
            return sample;
        }

        private static EvaluationTypeEntity Type(int id, string name) => new EvaluationTypeEntity { EvaluationTypeId = id, Name = name, Description = name };

        // The values a 20 % filter on channel 0 hands on for the samples, in order.
        private static List<double> Filtered(params Sample[] samples)
        {
            // With 20 %, each output is 0.2 × sample + 0.8 × history. The first valid sample seeds
            // the history.
            var filter = new InfiniteImpulseResponseFilter { ChannelNumber = 0, CoëfficientPercentage = 20 };
            filter.InitializeComponent();
            filter.Activate();
            var output = new List<double>();
            // Subscribed before any sample arrives, so every transmitted value is captured in
            // order.
            filter.TransmitSample += s => output.Add(s.Values[0].Value);

            foreach (var sample in samples)
                filter.SampleArrived(sample);
            return output;
        }

        [Fact]
        public void InfiniteImpulseResponseFilterBlendsValidSamplesIntoItsHistory()
        {
            // Last output: 0.2 × 20 + 0.8 × 12 = 13.6, showing the NoCJC value of 900 never
            // entered the history.
            List<double> output = Filtered(Tmp(10), Tmp(20), Tmp(900, state: TmpSampleState.NoCJC), Tmp(20));

            // 20*20 + 80*10 = 12; the NoCJC sample passes unfiltered and leaves the history at 12.
            Assert.Equal(new[] { 10, 12, 900, 13.6 }, output.Select(v => System.Math.Round(v, 6)));
        }

        [Fact]
        public void BathLevelEmfQuality1DetectorIgnoresAnEmfRiseBelowTheMinimum()
        {
            // Filter lengths and offsets of 1 compare each sample with the one before. A rise of
            // 20 passes the EMF threshold of 5 but not the minimum of 100.
            var detector = new BathLevelEmf.WirelessDetection.BathLevelEmfWirelessQuality1Detector
            {
                TmpChannelNumber = 0, EmfChannelNumber = 1, TmpFilterLength = 1, EmfFilterLength = 1, TmpPreviousSampleOffset = 1, EmfPreviousSampleOffset = 1,
                TmpRiseThreshold = 5, EmfRiseThreshold = 5, MaxSamplesBetweenTriggerPoints = 3, MinimumEmfThresholdEnabled = true, MinimumEmfThreshold = 100
            };
            var detections = new List<bool>();
            // The EMF rises to 20, below the minimum of 100, then the temperature rises.
            foreach (var (tmp, emf) in new[] { (0.0, 0.0), (0.0, 20.0), (10.0, 20.0) })
            {
                // The count so far doubles as the sample index: 0, 1, 2.
                var sample = Tmp(tmp, detections.Count);
                var emfValue = SampleValue.NewInstance(ChannelType.Emf);
                emfValue.Value = emf;
                sample.Values.Add(emfValue);
                detections.Add(detector.AddSample(sample, out _));
            }

            Assert.DoesNotContain(true, detections);
        }

        [Fact]
        public void InfiniteImpulseResponseFilterIsNotSeededByAnInvalidFirstSample()
        {
            // The NaN output is skipped. Then 10 seeds the history, and 0.2 × 20 + 0.8 × 10 = 12.
            List<double> output = Filtered(Tmp(double.NaN), Tmp(10), Tmp(20));

            Assert.Equal(new[] { 10.0, 12.0 }, output.Skip(1).Select(v => System.Math.Round(v, 6)));
        }

        [Fact]
        public void SignalBestAreaAnalyserFinishesOnAWaveformThatRisesToItsEnd()
        {
            var analyser = new SignalBestAreaAnalyser
            {
                ChannelNumber = 0, SampleInterval = 0.1, WindowLength = 1, WindowHeight = 2, MinimumValidValue = 0, MaximumValidValue = 1800,
                EvaluationType = Type(1, "TMP"), Unit = new Unit(), EvaluationQuality = EvaluatedResultQuality.QualityOne
            };
            analyser.InitializeComponent();
            analyser.Activate();

            // Values go from 0 to 150 at 5 per sample, rising 50 within any 1 s window, far above
            // a height of 2.
            for (int i = 0; i < 31; i++)
                analyser.SampleArrived(Tmp(5 * i, i));

            Assert.False(analyser.MeasurementIsDone());
        }

        [Theory]
        [InlineData(new double[] { 1200, 1250, 1300 }, true)]
        [InlineData(new double[] { 1200, 1900, 1250, 1300 }, false)] // out of range breaks the run
        [InlineData(new double[] { 1200, 1250, 1800 }, false)] // the maximum itself is outside
        public void UsaStartDetectorStartsAfterDebounceSamplesInsideTheRange(double[] values, bool expectStart)
        {
            // A start needs 3 consecutive samples at or above 1000 and below 1800. A sample
            // outside the range restarts the count.
            var detector = new UsaStartDetector { ChannelNumber = 0, MinimumTreshold = 1000, MaximumTreshold = 1800, StartDebounce = 3 };
            detector.InitializeComponent();
            detector.Activate();
            bool started = false;
            // Stores the flag it is given, so a later false would clear a start.
            detector.StartDetected += s => started = s;

            for (int i = 0; i < values.Length; i++)
                detector.SampleArrived(Tmp(values[i], i));

            Assert.Equal(expectStart, started);
        }

        [Theory]
        [InlineData(0.0, true)] // a plateau within the window height
        [InlineData(5.0, false)] // a ramp of 5 per sample never fits a 2 degree window
        public void SignalAnalyzerStartEndFindsAPlateau(double slope, bool expectResult)
        {
            var analyzer = new SignalAnalyzerStartEnd
            {
                ChannelNumber = 0, SampleInterval = 0.1, WindowLength = 1, WindowHeight = 2, MinimumValidValue = 0, MaximumValidValue = 1800,
                EvaluationType = Type(1, "TMP"), Unit = new Unit(), EvaluationQuality = EvaluatedResultQuality.QualityOne
            };
            analyzer.InitializeComponent();
            analyzer.Activate();
            var found = new List<EvaluatedResult>();
            analyzer.EvaluationFound += (sender, result) => found.Add(result);

            // Noise of ±0.4 spans 0.8, inside a height of 2. Slope 5 adds 45 across a 10-sample
            // window.
            for (int i = 0; i < 15; i++)
                analyzer.SampleArrived(Tmp(1600 + slope * i + (i % 2 == 0 ? 0.4 : -0.4), i));

            Assert.Equal(expectResult, found.Any());
            if (expectResult)
                Assert.InRange(found.First().Value, 1599.6, 1600.4);
        }

        [Fact]
        public void PostCalculatorEvaluatesFormulasOverValidResults()
        {
            // [n] reads the result of evaluation type n: 150 × 2 + 1600 / 100 = 316.
            var oxygen = new Formula { FormulaId = 1, EvaluationTypeId = 1002, EvaluationType = Type(1002, "O"), FormulaString = "[2] * 2 + [1] / 100" };
            // Type 3 has no value (NoCalculation), so this formula is not calculated either.
            var carbon = new Formula { FormulaId = 2, EvaluationTypeId = 1001, EvaluationType = Type(1001, "C"), FormulaString = "[3] + 1" };
            // 1600 is not above 1700, so the condition fails and no value is produced.
            var check = new Formula { FormulaId = 3, EvaluationTypeId = 1003, EvaluationType = Type(1003, "X"), FormulaString = "if([1] > 1700, 1)" };
            var calculator = new PostCalculator { Formulas = new List<Formula> { oxygen, carbon, check } };
            calculator.Initialize();
            calculator.EvaluatedResults.Add(new EvaluatedResult { EvaluationType = Type(1, "TMP"), Value = 1600, State = ResultState.Valid });
            calculator.EvaluatedResults.Add(new EvaluatedResult { EvaluationType = Type(2, "EMF"), Value = 150, State = ResultState.Valid });
            calculator.EvaluatedResults.Add(new EvaluatedResult { EvaluationType = Type(3, "S_4"), State = ResultState.NoCalculation });

            var results = calculator.DoCalculation(PostCalculator.CalculationType.EndOfMeasurement).ToDictionary(r => r.EvaluationType.EvaluationTypeId);

            Assert.Equal(316, results[1002].Value, 9);
            Assert.Equal(ResultState.Valid, results[1002].State);
            Assert.Equal(ResultState.NoCalculation, results[1001].State); // depends on a result that has no value
            Assert.Equal(ResultState.ConditionNotSatisfied, results[1003].State);
        }
    }
}
