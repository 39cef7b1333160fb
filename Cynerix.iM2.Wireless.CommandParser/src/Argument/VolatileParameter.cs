using System;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Hold the volatile parameters</summary>
    /// <seealso cref="IBitConverter" />
    public class VolatileParameter : IBitConverter
    {
        /// <summary>Gets the non-volatile measuring period (in 1/10s) the time between serial message frame transmissions</summary>
        /// <value>The measuring period.</value>
        public ushort MeasuringPeriod { get; private set; }

        /// <summary>Gets the sample interval open circuit (in 1/10 s) if the respective input did not show any reading over the threshold (i-pol only).</summary>
        /// <remarks>The wireless module automatically detects and reports open ‘i-pol’ probes independent from the function of this setting. If open probes are detected the
        /// sample interval is set to a reasonably low value, for safety reasons. If this setting is set to high measuring cycles between OPR proves may occur which could exceed the narrow
        /// time window that a measurement by an IM2 Wireless module is possible in OPR proves</remarks>
        /// <value>The sample interval open circuito.</value>
        public ushort SampleIntervalOpenCircuit { get; private set; }

        /// <summary>Gets or sets the number open samples.</summary>
        /// <remarks>Defines how many times the wireless module checks an unfinished temperature measurement for completeness before it is declared as non-transmitting.</remarks>
        /// <value>The number of open samples.</value>
        public byte NumberOpenSamples { get; private set; }

        /// <summary>Gets or sets the missed transmissions.</summary>
        /// <value>The missed transmissions.</value>
        public ushort MissedTransmissions { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="VolatileParameter"/> class.</summary>
        /// <param name="measuringPeriod">The measuring period.</param>
        /// <param name="sampleIntervalOpenCircuit">The sample interval open circuit.</param>
        /// <param name="numberOpenSamples">The number open samples.</param>
        /// <param name="missedTransmissions">The missed transmissions.</param>
        public VolatileParameter(ushort measuringPeriod, ushort sampleIntervalOpenCircuit, byte numberOpenSamples, ushort missedTransmissions)
        {
            MeasuringPeriod = measuringPeriod;
            SampleIntervalOpenCircuit = sampleIntervalOpenCircuit;
            NumberOpenSamples = numberOpenSamples;
            MissedTransmissions = missedTransmissions;
        }

        /// <summary>Gets the settings converted to a byte array.</summary>
        /// <returns>The current setting as byte array.</returns>
        public byte[] GetBytes()
        {
            // Layout is 7 bytes: period (2), open circuit interval (2), open sample count (1),
            // then missed transmissions (2).
            return ByteArray.Create(
                // Measuring period
                      BitConverter.GetBytes(MeasuringPeriod)
                // SampleIntervalOpenCircuit
                    , BitConverter.GetBytes(SampleIntervalOpenCircuit)
                // NumberOpenSamples
                    , ByteArray.ToArray(NumberOpenSamples)
                // MissedTransmissions
                    , BitConverter.GetBytes(MissedTransmissions)
                    );
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("[MeasuringPeriod:{0};SampleIntervalOpenCircuit:{1};NumberOpenSamples:{2};MissedTransmissions:{3};]", MeasuringPeriod, SampleIntervalOpenCircuit, NumberOpenSamples,MissedTransmissions);
        }
    }
}
