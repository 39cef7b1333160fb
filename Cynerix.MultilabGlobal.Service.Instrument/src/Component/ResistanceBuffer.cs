/*
 * Keeps a sliding window of resistance values for channel 0 and channel 1 and averages five of
 * them from either the oldest or the newest end. DoInternalWork adds both channels of each sample
 * together, so both lists always have the same length. Once a list holds more than 20 values, the
 * oldest value is dropped. GetAverageResistanceValues returns the two averages as a two-element
 * array.
 */
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Instrument;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public class ResistanceBuffer
    {
        public enum BufferAveragingType
        {
            OldestSamples,
            MostRecentSamples
        }


        private List<double> _bufferChannel0; // Buffer for place with DerivedTemperatureAndResistanceChannel0
        private List<double> _bufferChannel1; // Buffer for place with DerivedTemperatureAndResistanceChannel1

        /// <summary>
        /// The window holds four times this many values (20); the averages use this many.
        /// </summary>
        private const int NrOfSamples = 5;
        
        public ResistanceBuffer()
        {
            _bufferChannel0 = new List<double>(); // Size must be at least two times the number in the average buffer
            _bufferChannel1 = new List<double>();
        }

        public void DoInternalWork(InstrumentSample sample)
        {
            // Each sample must have at least two values; index 0 and index 1 map to the two
            // channels.
            var chan0Value = sample.Values[0].Resistance;
            var chan1Value = sample.Values[1].Resistance;

            _bufferChannel0.Add(chan0Value);
            _bufferChannel1.Add(chan1Value);
            // Count exceeds 20 by at most one after an add, so removing one value keeps the window
            // at 20.
            if (_bufferChannel0.Count > NrOfSamples * 4)
            {
                _bufferChannel0.RemoveAt(0);
                _bufferChannel1.RemoveAt(0);
            }
        }


        /// <summary>
        /// Average (ADC counts)
        /// </summary>
        public double[] GetAverageResistanceValues(BufferAveragingType bufferAveragingType)
        {
            if (bufferAveragingType == BufferAveragingType.OldestSamples)
            {
                // Average throws InvalidOperationException while the buffers are empty; with fewer
                // than five values it averages all of them.
                var averageChannel0 = _bufferChannel0.Take(NrOfSamples).Average();
                var averageChannel1 = _bufferChannel1.Take(NrOfSamples).Average();

                return new[] {averageChannel0, averageChannel1};
            }
            if (bufferAveragingType == BufferAveragingType.MostRecentSamples)
            {
                // With 20 values this skips 15 and averages the last five; with 3 values Skip(-2)
                // skips nothing, so all three are averaged.
                var averageChannel0 = _bufferChannel0.Skip(_bufferChannel0.Count - NrOfSamples).Take(NrOfSamples).Average();
                var averageChannel1 = _bufferChannel1.Skip(_bufferChannel1.Count - NrOfSamples).Take(NrOfSamples).Average();

                return new[] {averageChannel0, averageChannel1};
            }

            // Reached only for enum values outside the two named members.
            return new double[0]; // We should never get here
        }

    }
}
