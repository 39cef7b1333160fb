using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Tests;
using Xunit;
using Celox = Cynerix.MultilabGlobal.Service.CeloxApplication.Application.CeloxApplication;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.Tests
{
    public class CeloxMeasurementTests
    {
        [Fact]
        public void CeloxMeasurementGivesBathTemperatureEmfAndOxygen()
        {
            // Oxygen (evaluation type 1002) from temperature [1] and EMF [2], as a Celox formula set holds it.
            using (var configuration = new SimulationConfiguration(
                "INSERT INTO Formula (Name, DisplayName, FormulaString, EvaluationTypeId, UnitId, NumberOfDecimals) VALUES (N'O', N'Oxygen', N'[2] * 1000 / ([1] + 273)', 1002, 5, 2)",
                "INSERT INTO ApplicationFormula (FormulaSetId, FormulaId, ApplicationFormulaTypeId) VALUES (1, 1, 1)"))
            {
                foreach (var parameter in new Dictionary<ParameterName, object>
                {
                    { ParameterName.SampleInterval, 0.1 }, { ParameterName.CeloxParameterPresetMode, 0 }, { ParameterName.DiscardEmfForTempProbes, false },
                    { ParameterName.CeloxTmpMinimumTreshold, 1000.0 }, { ParameterName.CeloxTmpMaximumTreshold, 1800.0 }, { ParameterName.CeloxTmpStartDebounce, 3 },
                    { ParameterName.CeloxEmfMinimumTreshold, -50.0 }, { ParameterName.CeloxEmfMaximumTreshold, 400.0 }, { ParameterName.CeloxEmfStartDebounce, 3 },
                    { ParameterName.EmfStartThreshold, 50.0 }, { ParameterName.SCConfAppEnableSecondaryChannelMinMax, false },
                    { ParameterName.PreBufferSize, 1.0 }, { ParameterName.PostBufferSize, 1.0 },
                    { ParameterName.EvalutionType, 1 }, { ParameterName.CeloxSecondaryChannelEvaluationType, 1 },
                    { ParameterName.EvaluationNameFirstChannel, 1 }, { ParameterName.EvaluationNameSecondChannel, 2 },
                    { ParameterName.EvaluationUnitFirstChannel, 1 }, { ParameterName.EvaluationUnitSecondChannel, 3 },
                    { ParameterName.UsedThermocoupleType, 6 }, { ParameterName.UsedTemperatureScale, 2 }, { ParameterName.Burnout, 1 },
                    { ParameterName.WindowHeightFirstChannel, 2.0 }, { ParameterName.WindowLenghtFirstChannel, 2.0 },
                    { ParameterName.WindowHeightSecondChannel, 1.0 }, { ParameterName.WindowLenghtSecondChannel, 2.0 },
                    { ParameterName.EvaluationDelayFirstChannel, 0.5 }, { ParameterName.EvaluationDelaySecondChannel, 0.5 },
                    { ParameterName.EmfSignalEvalutionToDiscardEmfForTempProbes, 1.0 }, { ParameterName.CeloxFirstChannelObserverDebounce, 1.0 },
                    { ParameterName.CeloxApplicationFormulaId, 1 }, { ParameterName.SCConfAppBathLevelEmfLoggingTime, 1.0 },
                    // whole numbers the application reads as int
                    { ParameterName.HornTime, 1 }, { ParameterName.DurationOfRedLampInSeconds, 1 }, { ParameterName.CheckmateDetectionTimeperiod, 2 }, { ParameterName.QuiKTapEmfStopThreshold, 0 },
                    { ParameterName.BathLevelEmf_FilterLengthTmp, 5 }, { ParameterName.BathLevelEmf_FilterLengthEmf, 5 }, { ParameterName.BathLevelEmf_EmfOnlyDetectionThreshold, 10 },
                    { ParameterName.BathLevelEmf_RiseDetectionTmp_Threshold, 10 }, { ParameterName.BathLevelEmf_RiseDetectionEmf_Threshold, 10 },
                })
                    configuration.Set(parameter.Key, parameter.Value);

                var celox = new Celox(Places.Simulation, "H1") { MaxCeloxMeasurementTime = 20, MaxTemperatureMeasurementTime = 10, SecondaryChannelTime = 5 };
                SimulationConfiguration.Run(celox, Recording());

                var data = celox.MeasurementData;
                Assert.Equal(ErrorCode.NO_ERROR, data.MeasurementErrorCode);
                EvaluatedResult temperature = data.Channels[0].EvaluatedResults.Single(r => r.Name == "TMP");
                EvaluatedResult emf = data.Channels[1].EvaluatedResults.Single(r => r.Name == "EMF");
                Assert.Equal(EvaluatedResultQuality.QualityOne, temperature.Quality);
                // The range covers the ±0.4 alternation around 1600.
                Assert.InRange(temperature.Value, 1599.5, 1600.5);
                // The range covers the ±0.2 alternation around 150.
                Assert.InRange(emf.Value, 149.8, 150.2);
                // The plateau marker of a valid result carries where the plateau ended.
                Assert.Equal(temperature.EndIndex, data.Channels[0].EvaluatedResults.Single(r => r.Name == "S0_Ind").Value);
                CalculatedResult oxygen = data.CalulatedResults.Single(r => r.EvaluationType.EvaluationTypeId == 1002);
                Assert.Equal(ResultState.Valid, oxygen.State);
                // The expected value uses the evaluated temperature and EMF, not the nominal 1600
                // and 150.
                Assert.Equal(emf.Value * 1000 / (temperature.Value + 273), oxygen.Value, 6);
            }
        }

        /// <summary>
        /// 0.1 s per sample: 25 °C in air, the dip to a 1600 ± 0.4 °C bath, and the EMF of the oxygen cell
        /// settling at 150 ± 0.2 mV 3 s after the dip.
        /// </summary>
        private static List<Sample> Recording()
        {
            var samples = new List<Sample>();
            // 150 samples, 15 s of recording.
            for (int i = 0; i < 150; i++)
            {
                // The ramp gives 340, 655, 970, 1285 and reaches 1600 exactly at i = 9, so the
                // plateau starts without a step.
                double temperature = i < 5 ? 25 : i < 10 ? 25 + (i - 4) * 315 : 1600 + (i % 2 == 0 ? 0.4 : -0.4);
                // The EMF rises at i = 40 (4 s), 3 s after the bath is reached at i = 10.
                double emf = i < 40 ? 0 : 150 + (i % 2 == 0 ? 0.2 : -0.2);
                // 1,000,000 per sample is 0.1 s in 100 ns units.
                var sample = new Sample { Timestamp = i * 1000000L };
                sample.Values.Add(SimulationConfiguration.Value(ChannelType.Tmp, temperature, temperature / 100000));
                sample.Values.Add(SimulationConfiguration.Value(ChannelType.Emf, emf, emf / 1000));
                samples.Add(sample);
            }
            return samples;
        }
    }
}
