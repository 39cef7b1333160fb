/*
 * Replays a stored measurement through the simulator. It loads the full measurement by id and
 * caches the chosen version set's parameters. It then regroups the per-channel sample lists into
 * one Sample per index, shaped for the probe type, and runs them through the base class Simulate.
 * The returned measurement is tagged with the source id.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.Simulation.Feeder
{
    /// <summary>
    /// Database-backed feed. Each call to Simulate blocks until the simulated application reports
    /// that it is done or has a wire break.
    /// </summary>
    public class SimulatorDatabaseFeed : SimulatorFeedBase
    {
        public Measurement Simulate(int measurementId, int versionSetId)
        {
            var simulateMeasurement = Measurement.GetFullMeasurementById(measurementId);
            // The version set's parameters are cached for the measurement's original place before
            // the replay, which itself runs at Places.Simulation.
            SystemConfigurator.Instance.CacheSimulationParameterSet(simulateMeasurement.MeasurementPlace, versionSetId);
            // Samples are handed over with a 20 ms pause between them, and false keeps the
            // replayed result from being stored.
            var retVal = Simulate(simulateMeasurement.ProbeType, TransformChannelSamples(simulateMeasurement.Channels, simulateMeasurement.ProbeType), Places.Simulation, 20, false);
            // The simulator returns the application's own MeasurementData, so the link back to the
            // replayed measurement is set here.
            retVal.MeasurementId = measurementId;
            return retVal;
        }

        /// <summary>
        /// Builds one Sample per index of channel 0, with its timestamp taken from channel 0.
        /// Channels must hold at least one entry. For probe types that read channel 1, that channel
        /// needs at least as many samples as channel 0. A probe type without a case below yields
        /// samples that have a timestamp but no values.
        /// </summary>
        private List<Sample> TransformChannelSamples(List<Channel> channels, ProbeType probe)
        {
            var tmpFeed = new List<Sample>();

            for (int i = 0; i < channels[0].Samples.Count(); i++)
            {
                var sample = new Sample();
                sample.Timestamp = channels[0].Samples[i].Timestamp;
                switch (probe)
                {

                    // Celox: the temperature value comes first and has its state recomputed; the
                    // second channel is passed through unchanged.
                    case ProbeType.Celox:
                        sample.Values.Add(channels[0].Samples[i].Value);
                        ((TmpSampleValue)(sample.Values[0])).CalculateState(sample.Values[0].Value);
                        sample.Values.Add(channels[1].Samples[i].Value);
                        break;
                    // Taptip carries two temperature channels, and both have their states
                    // recomputed.
                    case ProbeType.Taptip:
                        sample.Values.Add(channels[0].Samples[i].Value);
                        ((TmpSampleValue)(sample.Values[0])).CalculateState(sample.Values[0].Value);
                        sample.Values.Add(channels[1].Samples[i].Value);
                        ((TmpSampleValue)(sample.Values[1])).CalculateState(sample.Values[1].Value);
                        break;
                    // Only one channel is read for Temperature. A synthetic EMF value is appended
                    // so the sample still carries two values.
                    case ProbeType.Temperature:
                        sample.Values.Add(channels[0].Samples[i].Value);
                        ((TmpSampleValue)(sample.Values[0])).CalculateState(sample.Values[0].Value);
                        var emfValue = (EmfSampleValue)SampleValue.NewInstance(General.Channel.ChannelType.Emf);
                        emfValue.ChannelIsValid = true;
                        // SlacMode is read for Places.Simulation, the place the replay runs at.
                        if (SystemConfigurator.Instance.GetParameterValue<int>(Places.Simulation, ParameterName.SlacMode) == 1)
                        {
                            // VoltageValue is set first and then scaled, so Value becomes 1.58 ×
                            // 1000, about 1580.
                            emfValue.Value = (emfValue.VoltageValue = 1.58) * 1000;
                        }
                        else
                        {
                            emfValue.Value = (emfValue.VoltageValue = -2.40) * 1000;
                        }
                        sample.Values.Add(emfValue);
                        break;
                    // Here channel 0 holds the EMF value; its voltage is derived from Value, so a
                    // Value of 1580 gives a VoltageValue of 1.58.
                    case ProbeType.CeloxSlac:
                        var emfSample = channels[0].Samples[i].Value;
                        emfSample.VoltageValue = emfSample.Value / 1000;
                        sample.Values.Add(emfSample);
                        sample.Values.Add(channels[1].Samples[i].Value);
                        ((TmpSampleValue)(sample.Values[1])).CalculateState(sample.Values[1].Value);
                        break;
                    // The second value is a synthetic temperature value marked valid, with Value
                    // int.MaxValue and a voltage chosen by SlacMode.
                    case ProbeType.EconOCarb:
                        sample.Values.Add(channels[0].Samples[i].Value);
                        ((TmpSampleValue)(sample.Values[0])).CalculateState(sample.Values[0].Value);
                        var sensorSample = (TmpSampleValue)SampleValue.NewInstance(General.Channel.ChannelType.Tmp);
                        sensorSample.ChannelIsValid = true;
                        sensorSample.State = TmpSampleState.Valid;
                        sensorSample.Value = int.MaxValue;
                        if (SystemConfigurator.Instance.GetParameterValue<int>(Places.Simulation, ParameterName.SlacMode) == 1)
                        {
                            sensorSample.Voltage = 1.58;
                            sensorSample.VoltageValue = 1.58;
                        }
                        else
                        {
                            sensorSample.Voltage = -2.40;
                            sensorSample.VoltageValue = -2.40;
                        }
                        sample.Values.Add(sensorSample);
                        break;
                }
                tmpFeed.Add(sample);
            }

            // States were already computed from Value above. This pass then replaces every Value
            // with its OriginalValue, so that order matters.
            foreach (var sample in tmpFeed)
            {
                foreach (var sampleValue in sample.Values)
                {
                    sampleValue.Value = sampleValue.OriginalValue;
                }
            }
            return tmpFeed;

        }
    }
}
