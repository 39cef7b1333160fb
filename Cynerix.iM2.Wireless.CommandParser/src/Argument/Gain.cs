using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Gain data structure.</summary>
    public class Gain : IBitConverter
    {
        /// <summary>Gets the channel number.</summary>
        /// <value>The channel number.</value>
        public byte ChannelNumber { get; private set; }

        /// <summary>Gets the gain value.</summary>
        /// <value>The gain value.</value>
        public GainValue GainValue { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="Gain"/> class.</summary>
        /// <param name="channelNumber">The channel number.</param>
        /// <param name="gainValue">The gain value.</param>
        public Gain(byte channelNumber, GainValue gainValue)
        {
            ChannelNumber = channelNumber;
            GainValue = gainValue;
        }

        /// <summary>Gets the settings converted to a byte array.</summary>
        /// <returns>the settings as byte array</returns>
        public byte[] GetBytes()
        {
            // Two bytes: channel, then the gain enum value truncated to a byte.
            return new[]{ ChannelNumber, (byte)GainValue};
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("[ChannelNumber:{0};GainValue:{1};]", ChannelNumber, GainValue);
        }
    }
}
