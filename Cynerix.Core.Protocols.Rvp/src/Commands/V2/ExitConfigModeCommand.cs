using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{   
    /// <summary>
    ///     This command is used to exit the configuration mode. After the configuration mode is exited the place/channel will return back to the normal mode.
    ///     Important: The configuration mode needs to be exited after any configuration commands has been edited or the asset remains in config mode for the place.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.ExitConfigMode)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public sealed class ExitConfigModeCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, System.IEquatable<ExitConfigModeCommand>
    {
        /// <summary>
        /// Frame layout: command id, length byte 0x01, place id. It mirrors the enter command but
        /// with its own command id.
        /// </summary>
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.ExitConfigMode;

        /// <summary>
        ///     Only used by the <see cref="CommandFactory" />.
        /// </summary>
        internal ExitConfigModeCommand()
        {
        }

        /// <summary>
        ///     Creates a exit config mode command with the specified parameters.
        /// </summary>
        /// <param name="placeId">Place ID.</param>
        public ExitConfigModeCommand(byte placeId)
        {
            PlaceId = placeId;
        }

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
            // Three bytes are needed for the id, length and place id. A shorter buffer yields
            // false.
            if (networkBytes.Length < 3)
            {
                return false;
            }

            var telegramLength = networkBytes[1];
            // Any declared length other than 1 is a protocol violation, regardless of buffer size.
            if (telegramLength != 1)
            {
                throw new RvpProtocolViolationException(string.Format("Command length of command 0x{0:X2} ({1}) was {2}.", CommandId.AsByte(), CommandId, telegramLength))
                {
                    Data =
                        {
                            { "CommandId", string.Format("{0:X2}", CommandId.AsByte()) },
                            { "CommandName", string.Format("{0}", CommandId) },
                            { "ExpectedCommandLength", 1 },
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
            // Offset 2 skips the command id and length bytes. The returned 3 is the full frame
            // size.
            ushort offset = 2;

            PlaceId = RvByte.Deserialize(networkBytes, ref offset);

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
            return string.Format("{0} -> placeId:{1}", GetType().Name, PlaceId);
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
            // The length byte must stay in step with CanAccept, which accepts only 1.
            return new byte[]
                       {
                           CommandId.AsByte(),
                           0x01,
                           PlaceId
                       };
        }

        public bool Equals(ExitConfigModeCommand other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return PlaceId == other.PlaceId;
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
            return Equals((ExitConfigModeCommand)obj);
        }

        public override int GetHashCode()
        {
            // This is consistent with Equals, which compares only PlaceId.
            return PlaceId.GetHashCode();
        }

        public static bool operator ==(ExitConfigModeCommand left, ExitConfigModeCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ExitConfigModeCommand left, ExitConfigModeCommand right)
        {
            return Equals(left, right) == false;
        }
    }
}
