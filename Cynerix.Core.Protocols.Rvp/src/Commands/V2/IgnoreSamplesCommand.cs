using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{  
    /// <summary>
    ///     This command is used to toggle the ignore flag for already received sample data.
    ///     While the measurement is running the asset will transmit sample data and is automatically caching it for the stated purpose.
    ///     Any received sample frame with the "ignored" flag set will be automatically discarded by the receiver.
    ///     Once measurement has ended all sample frames will be received for statistical purpose again.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.IgnoreSamples)]
    [InteractionLevelSupport(InteractionLevel.Normal)]
    public sealed class IgnoreSamplesCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, System.IEquatable<IgnoreSamplesCommand>
    {
        /// <summary>
        /// Frame layout: command id, length byte 0x02, place id, flag byte, for 4 bytes in total.
        /// </summary>
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.IgnoreSamples;

        /// <summary>
        ///     Only used by the <see cref="CommandFactory" />.
        /// </summary>
        internal IgnoreSamplesCommand()
        {
        }

        /// <summary>
        ///     Creates a ignore samples command with the specified parameters.
        /// </summary>
        /// <param name="placeId">Place ID.</param>
        /// <param name="ignoreSamples">Flag to define whether the received samples should be ignored or not.</param>
        public IgnoreSamplesCommand(byte placeId, bool ignoreSamples)
        {
            PlaceId = placeId;
            IgnoreSamples = ignoreSamples;
        }

        /// <summary>
        ///     True if cached (already received) data should be ignored from now on, false otherwise.
        /// </summary>
        public bool IgnoreSamples { get; private set; }

        /// <summary>
        ///     Checks weather the command byte array provides enough bytes to conduct parsing.
        /// </summary>
        /// <param name="networkBytes">Command content</param>
        /// <returns>True if the received network bytes are long enough, otherwise False.</returns>
        /// <exception cref="RvpProtocolViolationException">
        ///     Thrown if the data length does not match the expectations.
        /// </exception>
        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            // Four bytes are needed for the id, length and two payload bytes. Fewer yields false
            // rather than an exception.
            if (networkBytes.Length < 4)
            {
                return false;
            }

            var telegramLength = networkBytes[1];
            // The declared length must be exactly 2. Any other value is a protocol violation.
            if (telegramLength != 2)
            {
                throw new RvpProtocolViolationException(string.Format("Command length of command 0x{0:X2} ({1}) was {2}.", CommandId.AsByte(), CommandId, telegramLength))
                          {
                              Data =
                                  {
                                      { "CommandId", string.Format("{0:X2}", CommandId.AsByte()) },
                                      { "CommandName", string.Format("{0}", CommandId) },
                                      { "ExpectedCommandLength", 2 },
                                      { "ActualCommandLength", telegramLength },
                                  }
                          };
            }
            return true;
        }

        /// <summary>
        ///     Processes received network bytes.
        /// </summary>
        /// <param name="networkBytes">Command content</param>
        /// <returns>Byte count parsed from command content.</returns>
        /// <exception cref="RvpProtocolViolationException">
        ///     Thrown if the data does not match the expectations.
        /// </exception>
        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort offset = 2;

            PlaceId = RvByte.Deserialize(networkBytes, ref offset);
            var ignoreSamplesByte = RvByte.Deserialize(networkBytes, ref offset);

            // Any nonzero byte reads as true, so 0x01 and 0xFF both give true and only 0x00 gives
            // false.
            IgnoreSamples = ignoreSamplesByte > 0x00;

            return offset;
        }

        /// <summary>
        ///     Returns a string representation including all received values for logging purposes.
        /// </summary>
        /// <returns>
        ///     A string that represents the command including all received values.
        /// </returns>
        public string RetrievePayloadInformation()
        {
            return string.Format("{0} -> placeId:{1}, ignore:{2}", GetType().Name, PlaceId, IgnoreSamples);
        }

        /// <summary>
        /// Place ID of the place/channel of the IM.
        /// </summary>
        public byte PlaceId { get; private set; }

        /// <summary>
        ///     Returns the command serialized as a byte array.
        /// </summary>
        /// <returns>Byte array containing the command.</returns>
        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            const byte zeroByte = 0x00;
            // True is sent as 0xFF. Since Accept treats any nonzero byte as true, the flag
            // survives a round trip.
            const byte oneByte = 0xFF;
            return new[]
                       {
                           CommandId.AsByte(),
                           (byte) 0x02,
                           PlaceId,
                           IgnoreSamples ? oneByte : zeroByte
                       };
        }

        public bool Equals(IgnoreSamplesCommand other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return PlaceId == other.PlaceId && IgnoreSamples == other.IgnoreSamples;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((IgnoreSamplesCommand)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // This is consistent with Equals, which compares only PlaceId and IgnoreSamples.
                return (PlaceId.GetHashCode()*397) ^ IgnoreSamples.GetHashCode();
            }
        }

        public static bool operator ==(IgnoreSamplesCommand left, IgnoreSamplesCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(IgnoreSamplesCommand left, IgnoreSamplesCommand right)
        {
            return Equals(left, right) == false;
        }
    }
}
