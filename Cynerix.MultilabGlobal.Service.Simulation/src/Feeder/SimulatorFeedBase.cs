/*
 * Shared base for the simulation feeds. Each feed instance owns one MeasurementSimulator, and
 * derived classes pass it the probe type, prepared samples, target place, pause between samples in
 * ms, and a store flag.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Simulation.Simulation;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.Simulation.Feeder
{
    public abstract class SimulatorFeedBase
    {
        /// <summary>
        /// All calls on one feed run against this single simulator and its fields, so they must not
        /// overlap.
        /// </summary>
        private MeasurementSimulator _simulator = new MeasurementSimulator();

        protected Measurement Simulate(ProbeType probe, List<Sample> sampleFeed,Places placeForSimulation, int sampleRate, bool storeMeasurement)
        {
            return _simulator.SimulateMeasurement(probe, sampleFeed, placeForSimulation, sampleRate, storeMeasurement);
        }
    }
}
