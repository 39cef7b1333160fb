/*
 * Tells which probe type a place uses. The frame is a command byte, a fixed length byte of 2, a
 * place id byte, then the probe type as an RvChar: ProbeType's Convert produces the character and
 * Parse turns it back. CanAccept waits for four bytes and rejects any other length. Accept reads
 * the place and parses the character, wrapping any parse failure in an
 * RvpProtocolViolationException. Equality and hashing use PlaceId and Value together.
 */
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;
using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.ProbeType)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public sealed class ProbeTypeCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<ProbeTypeCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.ProbeType;

        internal ProbeTypeCommand()
        {
        }

        public ProbeTypeCommand(byte placeId, ProbeType value)
        {
            PlaceId = placeId;
            Value = value;
        }

        #region Element properties

        public ProbeType Value { get; private set; }

        #endregion

        #region Command interface implementation

        /// <summary>
        /// Needs four bytes before deciding: command, length, place id and the probe character.
        /// With that much buffered, a length byte other than 2 throws, since this command has a
        /// fixed size.
        /// </summary>
        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            if (networkBytes.Length < 4)
            {
                return false;
            }

            var length = networkBytes[1];
            if (length != 2)
            {
                throw new RvpProtocolViolationException($"Command length of command 0x{(byte) CommandId:X2} ({CommandId}) was {length}.")
                {
                    Data =
                    {
                        {"CommandId", $"{(byte) CommandId:X2}"},
                        {"CommandName", $"{CommandId}"},
                        {"ExpectedCommandLength", 2},
                        {"ActualCommandLength", length},
                    },
                };
            }

            return true;
        }

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort byteCounter = 2;
            PlaceId = RvByte.Deserialize(networkBytes, ref byteCounter);
            // The character is read raw first so the original value is still there for the error
            // if parsing fails.
            var rawProbeType = RvChar.Deserialize(networkBytes, ref byteCounter);
            try
            {
                // Any exception from Parse, whatever its type, becomes a protocol violation that
                // keeps the inner exception and the raw value in Data.
                Value = rawProbeType.Parse();
            }
            catch (Exception e)
            {
                throw new RvpProtocolViolationException($"Probe type '{rawProbeType}' is not valid.", e)
                {
                    Data =
                    {
                        {"CommandId", $"{(byte) CommandId:X2}"},
                        {"CommandName", $"{CommandId}"},
                        {"RawProbeTypeValue", rawProbeType},
                    },
                };
            }

            // Points just past the probe character, so it is the count of bytes this frame used.
            return byteCounter;
        }

        public string RetrievePayloadInformation()
        {
            return $"{GetType().Name} -> placeId:{PlaceId}, probe:{Value}";
        }

        #endregion

        #region Element properties

        public byte PlaceId { get; private set; }

        #endregion

        /// <summary>
        /// Nested Combine calls run innermost first, so the bytes come out as command, 2, PlaceId,
        /// then the serialized probe character.
        /// </summary>
        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            return ByteArrayUtility.Combine(
                ByteArrayUtility.Combine(
                    ByteArrayUtility.Combine(
                        (byte) CommandId,
                        2),
                    PlaceId),
                RvChar.Serialize(Value.Convert()));
        }

        #region Equality members

        public bool Equals(ProbeTypeCommand other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return PlaceId == other.PlaceId && Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ProbeTypeCommand) obj);
        }

        /// <summary>
        /// Multiplying PlaceId by 397 before the XOR keeps place and probe from cancelling each
        /// other. PlaceId 3 with a probe byte of 5 gives 1191 ^ 5 = 1186.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (PlaceId.GetHashCode() * 397) ^ (byte)Value;
            }
        }

        /// <summary>
        /// Static object.Equals handles nulls before delegating to the overridden Equals.
        /// </summary>
        public static bool operator ==(ProbeTypeCommand left, ProbeTypeCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ProbeTypeCommand left, ProbeTypeCommand right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
