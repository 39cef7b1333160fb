using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Interfaces;
using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Tests;
using Xunit;
using Slac = Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Application.SlacApplication;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Tests
{
    public class SlacMeasurementTests
    {
        [Fact]
        public void SlagMeasurementGivesTheEmfOfTheFlattestStretchAndOxygen()
        {
            // Slag oxygen (evaluation type 1002) from the slag EMF [2], in the CeloxSlac formula set (type 2).
            using (var configuration = new SimulationConfiguration(
                "INSERT INTO Formula (Name, DisplayName, FormulaString, EvaluationTypeId, UnitId, NumberOfDecimals) VALUES (N'O', N'Slag oxygen', N'[2] / 10', 1002, 5, 2)",
                "INSERT INTO ApplicationFormula (FormulaSetId, FormulaId, ApplicationFormulaTypeId) VALUES (1, 1, 2)"))
            {
                foreach (var parameter in new Dictionary<ParameterName, object>
                {
                    { ParameterName.SampleInterval, 0.1 }, { ParameterName.SlacStartDelayTime, 0.5 }, { ParameterName.SlacApplicationFormulaId, 2 },
                    { ParameterName.SlacEvaluationName, 2 }, { ParameterName.SlacEvaluationUnit, 3 },
                    { ParameterName.SlacMinimumStartValue, 50.0 }, { ParameterName.SlacMaximumStartValue, 400.0 }, { ParameterName.SlacStartDebounce, 3 },
                    { ParameterName.SlacChannelObserverDebounce, 1.0 }, { ParameterName.ShortCircuitMaximumVoltage, 0.5 },
                    { ParameterName.SlacApplicationEvalDelayTime, 1.0 }, { ParameterName.SlacMaximumSlope, 5.0 }, { ParameterName.SlacMaximumNoise, 100.0 },
                    { ParameterName.SlacMinimumShape, -1000.0 }, { ParameterName.SlacMaximumShape, 1000.0 },
                    { ParameterName.SlacPrebufferSize, 1.0 }, { ParameterName.SlacPostbufferSize, 1.0 }, { ParameterName.SlacFilterCoefficient, 50 },
                    { ParameterName.HornTime, 1 }, { ParameterName.DurationOfRedLampInSeconds, 1 },
                })
                    configuration.Set(parameter.Key, parameter.Value);

                string analysis = Path.Combine(Path.GetTempPath(), "slac-" + System.Guid.NewGuid().ToString("N") + ".csv");
                var slac = new Slac(Places.Simulation, "H2", analysis) { MaxSlacMeasurementTime = 8, SlacMode = SlacMode.Usa };
                SimulationConfiguration.Run(slac, Recording());

                var data = slac.MeasurementData;
                Assert.Equal(ErrorCode.NO_ERROR, data.MeasurementErrorCode);
                EvaluatedResult emf = data.Channels[0].EvaluatedResults.Single(r => r.Name == "EMF");
                Assert.Equal(EvaluatedResultQuality.QualityOne, emf.Quality);
                Assert.InRange(emf.Value, 119.8, 120.2);
                CalculatedResult oxygen = data.CalulatedResults.Single(r => r.EvaluationType.EvaluationTypeId == 1002);
                Assert.Equal(emf.Value / 10, oxygen.Value, 6);
                // The analysis export: a row per sample with the best point found so far (column 5).
                Assert.Equal(emf.Value.ToString(System.Globalization.CultureInfo.InvariantCulture), File.ReadAllLines(analysis).Reverse().Skip(1).First().Split(';')[4]);
                File.Delete(analysis);

                // With ShowGreenLightDuringMeasurement the lamps sent on entering the measurement (red on, yellow off)
                // keep green on. Lamp commands go out only for a real place, so this propagator speaks for Place1.
                var lit = new Slac(Places.Simulation, "H3") { MaxSlacMeasurementTime = 8, SlacMode = SlacMode.Usa, ShowGreenLightDuringMeasurement = true, StoreMeasurement = false };
                var lamps = new LampRecorder();
                MlgClientManager.Instance.RegisterClient(lamps, lamps.Id, new List<string> { typeof(MlgOperationArgumentAutomationData).FullName.ToUpperInvariant() });
                lit.InitializeApplication();
                lit.Propagator.Place = Places.Place1;
                foreach (Sample sample in Recording().TakeWhile(s => !(lit.State is MeasuringState)))
                    lit.SampleArrived(sample);
                MlgClientManager.Instance.UnregisterClient(lamps.Id);
                Assert.Equal(OnOffState.On, lamps.Sent.Single(l => l.Yellow == OnOffState.Off).Green);
            }
        }

        /// <summary>
        /// An in-service client on the client manager that keeps the lamp commands sent.
        /// </summary>
        private sealed class LampRecorder : IMlgClientCallbackHandler, IMlgClientInternal
        {
            public readonly System.Guid Id = System.Guid.NewGuid();
            public readonly ConcurrentQueue<MlgOperationArgumentAutomationData> Sent = new ConcurrentQueue<MlgOperationArgumentAutomationData>();

            public void Excecute(MlgOperationArgumentBase operationArgument)
            {
                if (operationArgument is MlgOperationArgumentAutomationData lamps)
                    Sent.Enqueue(lamps);
            }
        }

        /// <summary>
        /// 0.1 s per sample: no EMF before the dip, then the slag EMF rising over 2 s to settle at
        /// 120 ± 0.1 mV; the second channel is the short-circuit check of the probe.
        /// </summary>
        private static List<Sample> Recording()
        {
            var samples = new List<Sample>();
            for (int i = 0; i < 120; i++)
            {
                double emf = i < 10 ? 0 : i < 30 ? 60 + (i - 10) * 3 : 120 + (i % 2 == 0 ? 0.1 : -0.1);
                var sample = new Sample { Timestamp = i * 1000000L };
                sample.Values.Add(SimulationConfiguration.Value(ChannelType.Emf, emf, emf / 1000));
                sample.Values.Add(SimulationConfiguration.Value(ChannelType.Tmp, 25, 0.01));
                samples.Add(sample);
            }
            return samples;
        }
    }
}
