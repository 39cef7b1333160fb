using System;
using System.Collections.Generic;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Class holding the offset for voltage and temperature offset for a specified channel</summary>
    /// <seealso cref="IBitConverter" />
    public class Offset : IBitConverter
    {
        /// <summary>
        /// On the wire an offset takes 7 bytes: a 1-byte channel, a 4-byte voltage offset and a
        /// 2-byte temperature in hundredths.
        /// </summary>
        private const int Size = 7;

        /// <summary>Gets the number of the channel the offset is valid for.</summary>
        /// <value>The channel number.</value>
        public byte ChannelNumber { get; private set; }

        /// <summary>Gets the Measurement offset on selected input in ADC counts</summary>
        /// <value>The voltage offset.</value>
        public int VoltageOffset { get; private set; }

        /// <summary>Gets the Tc temperature offset in °C. (resolution 0.01°C, may be floating).</summary>
        /// <value>The temperature offset.</value>
        public float TemperatureOffset { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="Offset"/> class.</summary>
        /// <param name="channelNumber">The channel number.</param>
        /// <param name="voltageOffset">The voltage offset.</param>
        /// <param name="temperatureOffset">The temperature offset.</param>
        public Offset(byte channelNumber, int voltageOffset, float temperatureOffset)
        {
            ChannelNumber = channelNumber;
            VoltageOffset = voltageOffset;
            TemperatureOffset = temperatureOffset;
        }

        internal Offset(byte[] data)
        {
            var bai = new ByteArrayIterator(data);

            ChannelNumber = bai.NextItem(1)[0];
            VoltageOffset = BitConverter.ToInt32(bai.NextItem(4), 0);
            // Temperature is a short in hundredths of a degree; for example 125 gives 1.25.
            TemperatureOffset = BitConverter.ToInt16(bai.NextItem(2), 0) / 100F;
        }

        /// <summary>Gets the settings converted to a byte array.</summary>
        /// <returns>the settings as byte array</returns>
        public byte[] GetBytes()
        {
        	// Scaling by 100 and converting to short rounds to the nearest hundredth and throws
        	// OverflowException outside the short range, roughly ±327.67 degrees.
        	return ByteArray.Create(ByteArray.ToArray(ChannelNumber),
        	                        BitConverter.GetBytes(VoltageOffset), 
        	                        BitConverter.GetBytes(Convert.ToInt16(TemperatureOffset * 100)));
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("[ChannelNumber:{0};VoltageOffset:{1};TemperatureOffset:{2};]", ChannelNumber, VoltageOffset, TemperatureOffset);
        }

        internal static List<Offset> ToOffSetList(byte[] data)
        {
            var bai = new ByteArrayIterator(data);
            var offsets = new List<Offset>();
            // Reads one Offset per 7-byte record; if the length is not a multiple of 7 the final
            // partial record makes NextItem fail.
            for (var i = 0; i < data.Length; i += Size)
            {
                offsets.Add(new Offset(bai.NextItem(Size)));
            }
            return offsets;
        }

        internal static byte[] ToByteArray(List<Offset> offsets)
        {
            // Records are joined in list order; an empty list gives an empty array.
            var bytes = new byte[offsets.Count][];
            for (var i = 0; i < offsets.Count; i++)
            {
                bytes[i] = offsets[i].GetBytes();
            }
            return ByteArray.Create(bytes);
        }
    }
}
