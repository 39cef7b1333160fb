using System;
using System.Text;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Burnout settings.</summary>
    public class Burnout : IBitConverter
    {
        /// <summary>Gets the number of the channel to be set.</summary>
        /// <value>The channel number.</value>
        public byte ChannelNumber { get; private set; }

        /// <summary>Gets a value indicating whether [enabled].</summary>
        /// <value><c>true</c> if [enabled]; otherwise, <c>false</c>.</value>
        public bool Enabled { get; private set; }

        /// <summary>Gets the voltage to be set in mV.<remarks><para>Min value: 1500mV</para></remarks></summary>
        /// <value>The voltage in mV.</value>
        public short Voltage { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="Burnout"/> class.</summary>
        /// <param name="channelNumber">The channel number.</param>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <param name="voltage">The voltage.</param>
        public Burnout(byte channelNumber, bool enabled, short voltage)
        {
            ChannelNumber = channelNumber;
            Enabled = enabled;
            Voltage = voltage;
        }

        /// <summary>Gets the settings converted to a byte array.</summary>
        /// <returns>the settings as byte array</returns>
        public byte[] GetBytes()
        {
            // The flag is sent as a single byte, 1 or 0.
            var enabled = Convert.ToByte(Enabled ? 1 : 0);
            // Layout is 4 bytes: channel, enabled flag, then the voltage in mV as a 2-byte short
            // in machine byte order.
            return ByteArray.Create(
                // channel number
                ByteArray.ToArray(ChannelNumber)
                // Enabled
                , ByteArray.ToArray(enabled)
                // voltage
                , BitConverter.GetBytes(Voltage));
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("[ChannelNumber:{0};Enabled:{1};Voltage:{2};]", ChannelNumber, Enabled, Voltage);
        }
    }
}
