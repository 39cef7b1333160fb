using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Interfaces;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Simulation.Feeder;
using Cynerix.MultilabGlobal.Service.Simulation.Simulation;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.Simulation.Tests
{
    [Collection(SettingsCollection.Name)]
    public class SimulationTests
    {
        private static Measurement Simulate(ProbeType probe, List<Sample> samples) =>
            new MeasurementSimulator().SimulateMeasurement(probe, samples, Places.Simulation, 0, false);

        private static SimulatorFileFeed.Simulation Recording(string file) =>
            SimulatorFileFeed.ReadSamplesFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", file));

        /// <summary>
        /// Each recording is measured by its application: plateaus (per channel) of quality one and
        /// the formula result of the configured settings.
        /// </summary>
        [Theory]
        [InlineData("taptip.csv", ProbeType.Taptip, new[] { 1600.0, 1460.0 }, "C", 0.9625)]
        [InlineData("econocarb.csv", ProbeType.EconOCarb, new[] { 1480.0 }, "C", 0.7125)]
        [InlineData("celox.csv", ProbeType.Celox, new[] { 1600.0, 150.0 }, "O", 258.9)]
        [InlineData("celoxslac.csv", ProbeType.CeloxSlac, new[] { 120.0 }, null, 0.0)]
        public void RecordingIsMeasured(string file, ProbeType probe, double[] plateaus, string formula, double formulaValue)
        {
            var recording = Recording(file);
            Assert.Equal(probe, recording.Probe);

            var measurement = Simulate(recording.Probe, recording.Samples);

            Assert.Equal(ErrorCode.NO_ERROR, measurement.MeasurementErrorCode);
            for (int channel = 0; channel < plateaus.Length; channel++)
            {
                Assert.Contains(measurement.Channels[channel].EvaluatedResults, r => r.Quality == EvaluatedResultQuality.QualityOne
                    && r.State == ResultState.Valid && Math.Abs(r.Value - plateaus[channel]) < 0.5);
            }
            if (formula != null)
            {
                Assert.Contains(measurement.CalulatedResults, r => r.Name == formula && r.State == ResultState.Valid
                    && Math.Abs(r.Value - formulaValue) < formulaValue / 100);
            }
        }

        /// <summary>
        /// A fixed measurement at a live place runs past its dip time, which sounds the alarm; with
        /// the red lamp lasting longer than the horn, the horn stays off once its time is over.
        /// </summary>
        [Fact]
        public void DipExpiredHornStopsAfterHornTime()
        {
            var recording = Recording("econocarb.csv");
            var lamps = new LampClient();
            var id = Guid.NewGuid();
            var parameters = SystemConfigurator.Instance.GetCurrentParameterValues[Places.Place1];
            var saved = new Dictionary<int, UsedParameter>(parameters);
            parameters[(int)ParameterName.EconoCarbFixedMeasurement] = new UsedParameter { ParamValueType = "B", ParamBitValue = true };
            parameters[(int)ParameterName.HornTime] = new UsedParameter { ParamValueType = "I", ParamIntegerValue = 1 };
            parameters[(int)ParameterName.DurationOfRedLampInSeconds] = new UsedParameter { ParamValueType = "I", ParamIntegerValue = 2 };
            MlgClientManager.Instance.RegisterClient(lamps, id, new List<string> { typeof(MlgOperationArgumentAutomationData).FullName.ToUpperInvariant() });
            try
            {
                // Place 1, as the file feed simulates: the simulation place sends no lamp states.
                new MeasurementSimulator().SimulateMeasurement(recording.Probe, recording.Samples, Places.Place1, 0, false);

                // The dip-expired red lamp timer (2 s) sends red off, yellow blinking; the horn timer (1 s) came first.
                Assert.True(SpinWait.SpinUntil(() => lamps.Sent.Any(a => a.Red == OnOffState.Off && a.Yellow == OnOffState.Blinking), 5000));
                Assert.Equal(OnOffState.Off, lamps.Sent.Last(a => a.Horn != OnOffState.UnChanged).Horn);
            }
            finally
            {
                MlgClientManager.Instance.UnregisterClient(id);
                foreach (var parameter in saved)
                    parameters[parameter.Key] = parameter.Value;
            }
        }

        /// <summary>
        /// A recording that ends before any plateau: the padding after it aborts the measurement with
        /// a broken link on channel 0 and no valid result.
        /// </summary>
        [Theory]
        [InlineData("taptip.csv")]
        [InlineData("econocarb.csv")]
        [InlineData("celox.csv")]
        [InlineData("celoxslac.csv")]
        public void RecordingThatBreaksOffEndsWithItsError(string file)
        {
            var recording = Recording(file);

            var measurement = Simulate(recording.Probe, recording.Samples.Take(25).ToList());

            Assert.Equal(ErrorCode.LINK_BROKEN, measurement.Channels[0].ChannelErrorCode);
            Assert.NotEqual(ErrorCode.NO_ERROR, measurement.MeasurementErrorCode);
            Assert.DoesNotContain(measurement.Channels.SelectMany(c => c.EvaluatedResults), r => r.Quality == EvaluatedResultQuality.QualityOne && r.State == ResultState.Valid);
        }

        /// <summary>
        /// A TapTip recording that ends after the dip time with both plateaus found: the measurement
        /// is done then, so it ends good before the padding, without waiting for the maximum time.
        /// </summary>
        [Fact]
        public void TapTipRecordingThatEndsAfterItsPlateausEndsGood()
        {
            var recording = Recording("taptip.csv");

            var measurement = Simulate(recording.Probe, recording.Samples.Take(80).ToList());

            Assert.Equal(ErrorCode.NO_ERROR, measurement.MeasurementErrorCode);
        }

        /// <summary>
        /// The TapTip QuikTap preset, started by Level2's pulse: beside the plateau, the measurement
        /// keeps the times to 400 to 1500 degrees that its temperature observers found, each once.
        /// </summary>
        [Fact]
        public void QuikTapMeasurementKeepsItsTemperatureTimes()
        {
            var recording = Recording("taptip.csv");
            var parameters = SystemConfigurator.Instance.GetCurrentParameterValues[Places.Simulation];
            var saved = parameters[(int)ParameterName.TapTipParameterPresetMode];
            parameters[(int)ParameterName.TapTipParameterPresetMode] = new UsedParameter { ParamValueType = "I", ParamIntegerValue = 9 };
            try
            {
                var app = new TapTipApplication.Application.TapTipApplication(Places.Simulation, "H1") { Probe = ProbeType.Taptip, StoreMeasurement = false, FixedDipTime = 5.0, MaxMeasurementTime = 10.0 };
                bool done = false;
                app.ApplicationDone += (p, a) => done = true;
                app.InitializeApplication();
                for (int i = 0; !done && i < recording.Samples.Count; i++)
                {
                    if (i == 5) app.TriggerQuikTapStart();
                    app.SampleArrived(recording.Samples[i]);
                }

                Assert.True(done);
                var results = app.MeasurementData.Channels[0].EvaluatedResults;
                Assert.Contains(results, r => r.Quality == EvaluatedResultQuality.QualityOne && r.State == ResultState.Valid);
                foreach (var name in new[] { "T4", "T8", "T12", "T14", "T15" })
                    Assert.Equal(ResultState.Valid, results.Single(r => r.Name == name).State);
            }
            finally
            {
                parameters[(int)ParameterName.TapTipParameterPresetMode] = saved;
            }
        }

        /// <summary>
        /// An in-service client that keeps the lamp and horn states sent to the places.
        /// </summary>
        private class LampClient : IMlgClientCallbackHandler, IMlgClientInternal
        {
            public readonly ConcurrentQueue<MlgOperationArgumentAutomationData> Sent = new ConcurrentQueue<MlgOperationArgumentAutomationData>();
            public void Excecute(MlgOperationArgumentBase argument)
            {
                // Errors reach every client, whatever it registered for.
                if (argument is MlgOperationArgumentAutomationData lamps)
                    Sent.Enqueue(lamps);
            }
        }
    }
}
