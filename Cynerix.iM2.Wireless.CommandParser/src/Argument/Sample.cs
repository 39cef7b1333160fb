using System;
using System.Linq;
using System.Text;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Result of measurement.</summary>
    public class Sample
    {
        /// <summary>Timestamp in 1/10th of s</summary>
        /// <value>The timestamp.</value>
        public int Timestamp { get; internal set; }

        /// <summary>Coldjunction temperature connected to TCM in °C<remarks>will not contain value in case UltrasonicSample
        /// was set in GetSamples</remarks></summary>
        /// <value>The cj temporary.</value>
        public float CjTemp { get; internal set; }

        /// <summary>Gets the number of channels.</summary>
        /// <value>The number of channels.</value>
        public byte NumberOfChannels { get; internal set; }

        /// <summary>Actual measured values in voltage of all configured channels.</summary>
        /// <value>The channels.</value>
        public Channel[] Channels { get; internal set; }

        internal Sample()
        {
        }
        
        /// <summary>Initializes a new instance of the <see cref="Sample" /> class.</summary>
        /// <param name="data">The data.</param>
        public Sample(byte[] data)
        {
            // Layout is a 4-byte timestamp, a 2-byte cold junction temperature in hundredths of a
            // degree, a channel count byte, then 6 bytes per channel. For example a raw
            // temperature of 2150 gives 21.5.
            var bai = new ByteArrayIterator(data);

            Timestamp = BitConverter.ToInt32(bai.NextItem(4), 0);
            CjTemp = BitConverter.ToInt16(bai.NextItem(2), 0) / 100F;
            NumberOfChannels = bai.NextItem(1)[0];
            // A channel count of zero gives an empty array, not null.
            Channels = new Channel[NumberOfChannels];
            for (var i = 0; i < NumberOfChannels; i++)
            {
                Channels[i] = new Channel(bai.NextItem(Channel.Size));
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var counter = 0;
            var channelText = new StringBuilder();
            foreach (var channel in Channels)
            {
                channelText.Append(string.Format("[Channel{0}:{1};]", counter++, channel));
            }
            return string.Format("[Timestamp:{0};CjTemp:{1};Channels:{2};]", Timestamp, CjTemp, channelText);
        }
        /// <summary>if the value returned was measured by enSonic it holds, if the currently measured sample on SDI1-2 was measured by a thermocouple, a repeated sample or an ultra sonic sample</summary>
        public class Channel
        {
            /// <summary>Size of the samples in bytes</summary>
            public const int Size = 6;

            /// <summary>Gets the voltage.</summary>
            /// <value>The voltage.</value>
            public int Voltage { get; internal set; }

            /// <summary>EnSonic gain of the sensor (only needed if EnSonic mode 'Raw Data with EnSonic Settings' is used)</summary>
            /// <value>The settings.</value>
            public ushort Settings { get; internal set; }

            internal Channel(byte[] data)
            {
                var bai = new ByteArrayIterator(data);

                // Each channel is a 4-byte voltage followed by 2-byte settings, 6 bytes in all,
                // matching Size.
                Voltage = BitConverter.ToInt32(bai.NextItem(4), 0);
                Settings = BitConverter.ToUInt16(bai.NextItem(2), 0);
            }

            internal Channel() { }

            /// <inheritdoc />
            public override string ToString()
            {
                return string.Format("[Voltage:{0};Settings:{1};]", Voltage, Settings);
            }
        }
    }
}
