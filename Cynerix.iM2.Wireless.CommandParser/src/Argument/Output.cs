using System;
using System.Collections.Specialized;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Output data structure</summary>
    public class Output : IBitConverter
    {
        /// <summary>Gets the channel a.</summary>
        /// <value>The channel a.</value>
        public Channel ChannelA { get; private set; }

        /// <summary>Gets the channel b.</summary>
        /// <value>The channel b.</value>
        public Channel ChannelB { get; private set; }

        /// <summary>Gets the Connection of the GND as signal relative in SmartLoc to IM2 Bus GND.</summary>
        /// <value>The gnd.</value>
        public SwitchValue GND { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="Output"/> class.</summary>
        /// <param name="channelA">The channel a.</param>
        /// <param name="channelB">The channel b.</param>
        /// <param name="gnd">The GND.</param>
        public Output(Channel channelA, Channel channelB, SwitchValue gnd)
        {
            ChannelA = channelA;
            ChannelB = channelB;
            GND = gnd;
        }

        internal Output(byte[] data)
        {
            // Reads only the first two bytes as a bit mask: bits 0 to 3 are the channel A and B
            // probe switches and bit 9 (mask 512) is GND; all other bits are ignored.
            var outputState = BitConverter.ToUInt16(data, 0);
            var bitVector = new BitVector32(outputState);

            ChannelA = new Channel(ConvertToSwitchValue(bitVector[1]),
                                   ConvertToSwitchValue(bitVector[2]));
            ChannelB = new Channel(ConvertToSwitchValue(bitVector[4]),
                                   ConvertToSwitchValue(bitVector[8]));
            GND = ConvertToSwitchValue(bitVector[512]);
        }

        /// <summary>Gets the settings converted to a byte array.</summary>
        /// <returns>the settings as byte array.</returns>
        public byte[] GetBytes()
        {
            // Builds the same mask the parsing constructor reads, so the two stay symmetric. For
            // example channel A positive and GND on give 1 + 512 = 513.
            var bitVector = new BitVector32();

            bitVector[1] = ConvertToBool(ChannelA.ProbePositive);
            bitVector[2] = ConvertToBool(ChannelA.ProbeNegative);
            bitVector[4] = ConvertToBool(ChannelB.ProbePositive);
            bitVector[8] = ConvertToBool(ChannelB.ProbeNegative);
            bitVector[512] = ConvertToBool(GND);

            // Only the low 16 bits are meaningful, so the mask fits a ushort and is sent as two
            // bytes.
            return BitConverter.GetBytes(System.Convert.ToUInt16(bitVector.Data));
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("[ChannelA:{0};ChannelB:{1};GND:{2};]", ChannelA, ChannelB, GND);
        }

        private SwitchValue ConvertToSwitchValue(bool b)
        {
            return b ? SwitchValue.On : SwitchValue.Off;
        }

        private bool ConvertToBool(SwitchValue sv)
        {
            return sv == SwitchValue.On;
        }

        #region Nested type: Channel

        /// <summary>Structure to pass user supplied parameters about a channel state why setting output.</summary>
        public class Channel
        {
            /// <summary>Gets SDI pin P2 of respective channel.</summary>
            /// <value>The probe positive.</value>
            public SwitchValue ProbePositive { get; private set; }

            /// <summary>Gets SDI pin P1 of respective channel.</summary>
            /// <value>The probe negative.</value>
            public SwitchValue ProbeNegative { get; private set; }

            /// <summary>Initializes a new instance of the <see cref="Channel"/> class.</summary>
            /// <param name="probePositive">The probe positive.</param>
            /// <param name="probeNegative">The probe negative.</param>
            public Channel(SwitchValue probePositive, SwitchValue probeNegative)
            {
                ProbePositive = probePositive;
                ProbeNegative = probeNegative;
            }

            /// <inheritdoc />
            public override string ToString()
            {
                return string.Format("[ProbePositive:{0};ProbeNegative:{1};]", ProbePositive, ProbeNegative);
            }
        }

        #endregion
    }
}
