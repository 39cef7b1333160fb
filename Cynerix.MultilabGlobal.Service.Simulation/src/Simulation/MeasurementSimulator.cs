/*
 * Drives a probe application with a prepared list of samples as if they came from a live probe.
 * SimulateMeasurement creates and configures the application for the probe type from
 * SystemConfigurator parameters and resets the counters. It subscribes to the done and wire-break
 * events and then blocks in FeedSamples until either fires. Once the list runs out, GetNextSample
 * keeps producing invalid copies of the last sample so the application can finish.
 */
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Application;
using Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Cynerix.MultilabGlobal.Service.Simulation.Simulation
{
    public class MeasurementSimulator
    {
        /// <summary>
        /// Replaced by every SimulateMeasurement call.
        /// </summary>
        private ApplicationBase _application;
        /// <summary>
        /// Set by the event handlers and polled by the feeding loop; volatile makes the loop reread
        /// it on each pass.
        /// </summary>
        private volatile bool _applicationDone;
        /// <summary>
        /// Position of the next real sample in the feed.
        /// </summary>
        private int _index = 0;
        /// <summary>
        /// Counts the synthetic samples produced after the feed ran out.
        /// </summary>
        private int _overflowIndex = 0;
        /// <summary>
        /// Synthetic samples add 100000 to this value. It is not reset per run, but a non-empty
        /// feed overwrites it before the first synthetic sample.
        /// </summary>
        private long _lastTimeStamp = -1;
        /// <summary>
        /// Heat number handed to every application created here.
        /// </summary>
        private const string _simulationHeatNumber = "Simulation";

        /// <summary>
        /// The application is created and its properties are set before InitializeApplication is
        /// called on it. The handlers are attached before feeding starts, and the call returns only
        /// after one of them fires. analysisFile is used only for CeloxSlac.
        /// </summary>
        public Measurement SimulateMeasurement(ProbeType probe, List<Sample> sampleFeed, Places placeForSimulation, int sampleRate, bool storeMeasurement, string analysisFile = null)
        {
            var simulationResult = new Measurement();
            InitializeApplication(probe, placeForSimulation, analysisFile);
            _index = 0;
            _overflowIndex = 0;
            _application.StoreMeasurement = storeMeasurement;
            _application.Probe = probe;
            _applicationDone = false;
            _application.InitializeApplication();
            _application.ApplicationDone += (p, a) => { _applicationDone = true; };
            // A wire break ends the run the same way a normal finish does.
            _application.WireBreak += (p, a, c, r) => { _applicationDone = true; };
            FeedSamples(sampleFeed, sampleRate);
            return _application.MeasurementData;
        }

        /// <summary>
        /// Take a feed of 3 samples: calls 1 to 3 return those samples. Call 4 returns a synthetic
        /// sample with SampleIndex -1 and a timestamp 100000 after the last one. From call 5
        /// onward, each call also notifies SimulationDataStopped. The feed must not be empty,
        /// because the synthetic sample copies the last sample's values.
        /// </summary>
        private Sample GetNextSample(List<Sample> samples)
        {
            Sample retVal = null;
            if (samples.Count > _index)
            {
                retVal = samples[_index];
                _index++;
            }
            else
            {
                var last = samples.LastOrDefault();

                retVal = new Sample() { Timestamp = _lastTimeStamp + 100000, SampleIndex = -1 };
                last.Values.ForEach(s => { retVal.Values.Add(CreateDummySample(s)); });
                if (_overflowIndex > 0)
                {
                    _application.SimulationDataStopped();
                }
                _overflowIndex++;
            }
            _lastTimeStamp = retVal.Timestamp;
            return retVal;
        }

        /// <summary>
        /// Copies every public settable property, found on the new instance's runtime type, from
        /// startValue. ChannelIsValid is cleared after the copy so the copy cannot overwrite it.
        /// </summary>
        private SampleValue CreateDummySample(SampleValue startValue)
        {
            var retVal = SampleValue.NewInstance(startValue.ChannelType);
            foreach (var propertyInfo in retVal.GetType().GetProperties().Where(p => p.GetSetMethod() != null).ToArray())
            {
                propertyInfo.SetValue(retVal, propertyInfo.GetValue(startValue, null), null);
            }
            retVal.ChannelIsValid = false;
            return retVal;
        }

        /// <summary>
        /// The flag is checked before each sample, so the sample that triggers the end is the last
        /// one sent. With a 20 ms rate, 500 samples take at least 10 s.
        /// </summary>
        private void FeedSamples(List<Sample> samples, int sampleRate)
        {
            while (!_applicationDone)
            {
                _application.SampleArrived(GetNextSample(samples));
                Thread.Sleep(sampleRate);
            }
        }

        /// <summary>
        /// Celox and Temperature share CeloxApplication. Ddl and any other unlisted probe throw
        /// NotImplementedException, which propagates out of SimulateMeasurement. Every parameter is
        /// read for simulationPlace.
        /// </summary>
        private void InitializeApplication(ProbeType probe, Places simulationPlace, string analysisFile = null)
        {
            switch (probe)
            {
                case ProbeType.Celox:
                case ProbeType.Temperature:
                    _application = new CeloxApplication.Application.CeloxApplication(simulationPlace, _simulationHeatNumber);
                    ((CeloxApplication.Application.CeloxApplication)_application).MaxCeloxMeasurementTime = SystemConfigurator.Instance.GetParameterValue<double>(simulationPlace, ParameterName.MaxCeloxMeasurementTime);
                    ((CeloxApplication.Application.CeloxApplication)_application).MaxTemperatureMeasurementTime = SystemConfigurator.Instance.GetParameterValue<double>(simulationPlace, ParameterName.MaxTemperatureMeasurementTime);
                    ((CeloxApplication.Application.CeloxApplication)_application).SecondaryChannelTime = SystemConfigurator.Instance.GetParameterValue<double>(simulationPlace, ParameterName.SecondaryChannelTime);
                    ((CeloxApplication.Application.CeloxApplication)_application).ShowGreenLightDuringMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(simulationPlace, ParameterName.ShowGreenLightDuringMeasurement);
                    ((CeloxApplication.Application.CeloxApplication)_application).FixedMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(simulationPlace, ParameterName.FixedMeasurementTime);
                    ((CeloxApplication.Application.CeloxApplication)_application).BathLevelEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(simulationPlace, ParameterName.BathLevelEnabled);
                    break;
                case ProbeType.CeloxSlac:

                    // The integer SlacMode parameter is cast directly to the SlacMode enum, so its
                    // values must match.
                    _application = new SlacApplication(simulationPlace, _simulationHeatNumber, analysisFile);
                    ((SlacApplication)_application).EnableFiltering = SystemConfigurator.Instance.GetParameterValue<bool>(simulationPlace, ParameterName.SlacFilteringEnabled);
                    ((SlacApplication)_application).EnableAverageFiltering = SystemConfigurator.Instance.GetParameterValue<bool>(simulationPlace, ParameterName.SlacAverageFilteringEnabled);
                    ((SlacApplication)_application).MaxSlacMeasurementTime = SystemConfigurator.Instance.GetParameterValue<double>(simulationPlace, ParameterName.SlacMaximumMeasurementTime);
                    ((SlacApplication)_application).ShowGreenLightDuringMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(simulationPlace, ParameterName.ShowGreenLightDuringMeasurement);
                    ((SlacApplication)_application).SlacMode = (SlacMode)SystemConfigurator.Instance.GetParameterValue<int>(simulationPlace, ParameterName.SlacMode);
                    break;
                case ProbeType.Ddl:
                    throw new NotImplementedException("DDL Simulation is not supported");
                case ProbeType.Taptip:
                    _application = new TapTipApplication.Application.TapTipApplication(simulationPlace, _simulationHeatNumber);
                    ((TapTipApplication.Application.TapTipApplication)_application).FixedDipTime = SystemConfigurator.Instance.GetParameterValue<double>(simulationPlace, ParameterName.TapTipFixedDipTime);
                    ((TapTipApplication.Application.TapTipApplication)_application).MaxMeasurementTime = SystemConfigurator.Instance.GetParameterValue<double>(simulationPlace, ParameterName.TapTipMaximumMeasurementTime);
                    ((TapTipApplication.Application.TapTipApplication)_application).ShowGreenLightDuringMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(simulationPlace, ParameterName.ShowGreenLightDuringMeasurement);
                    ((TapTipApplication.Application.TapTipApplication)_application).FixedMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(simulationPlace, ParameterName.TapTipFixedMeasurement);
                    break;
                case ProbeType.EconOCarb:
                    _application = new EconoCarbApplication.Application.EconoCarbApplication(simulationPlace, _simulationHeatNumber);
                    ((EconoCarbApplication.Application.EconoCarbApplication)_application).FixedDipTime = SystemConfigurator.Instance.GetParameterValue<double>(simulationPlace, ParameterName.EconoCarbFixedDipTime);
                    ((EconoCarbApplication.Application.EconoCarbApplication)_application).MaxMeasurementTime = SystemConfigurator.Instance.GetParameterValue<double>(simulationPlace, ParameterName.EconoCarbMaximumMeasurementTime);
                    ((EconoCarbApplication.Application.EconoCarbApplication)_application).ShowGreenLightDuringMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(simulationPlace, ParameterName.ShowGreenLightDuringMeasurement);
                    ((EconoCarbApplication.Application.EconoCarbApplication)_application).FixedMeasurement = SystemConfigurator.Instance.GetParameterValue<bool>(simulationPlace, ParameterName.EconoCarbFixedMeasurement);
                    break;
                default:
                    throw new NotImplementedException("Simulation of this probe is not supported");
            }
        }
    }
}
