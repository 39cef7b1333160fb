using System;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Hold the information about one calibration for one gain of one channel</summary>
    public class CalibrationData
    {
        /// <summary>Gets the channel.</summary>
        /// <value>The channel as byte.</value>
        public byte Channel { get; private set; }

        /// <summary>Gets the selected gain.</summary>
        /// <value>The selected gain.</value>
        public GainValue Gain { get; private set; }

        /// <summary>Gets the offset correction.</summary>
        /// <value>The offset correction in ADC counts.</value>
        public int OffsetCorrection { get; private set; }

        /// <summary>
        /// Gets the gain correction.
        /// <para>This describes the ADC step size in mV since a calibration was performed. The number returned is 2totheexpX
        /// mV</para></summary>
        /// <value>The gain correction.</value>
        public double GainCorrection { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="CalibrationData"/> class.</summary>
        /// <param name="channel">The channel.</param>
        /// <param name="gain">The gain.</param>
        /// <param name="data">The data.</param>
        internal CalibrationData(byte channel, GainValue gain, byte[] data)
        {
            Channel = channel;
            Gain = gain;

            // Needs at least 12 bytes: a 4-byte int offset followed by an 8-byte double gain
            // correction.
            var bai = new ByteArrayIterator(data);
            OffsetCorrection = BitConverter.ToInt32(bai.NextItem(4), 0);
            GainCorrection = BitConverter.ToDouble(bai.NextItem(8), 0);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("[Channel:{0};Gain:{1};OffsetCorrection:{2};GainCorrection:{3};]",Channel, Gain,OffsetCorrection,GainCorrection );
        }
    }
}
