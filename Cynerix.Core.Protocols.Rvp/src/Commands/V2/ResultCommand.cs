/*
 * Carries one measured result for a place: name, unit, number of digits, value, state, color and
 * an optional display text. GetNetworkBytes writes these in a fixed order after the place id, with
 * the command byte and a one-byte payload length in front. Accept reads them back in the same
 * order, then checks state and color through ConvertState and ConvertColor, which throw on values
 * outside their enums. CanAccept only waits until the declared payload is fully buffered. Equality
 * covers every field, and the hash combines the same fields.
 */
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;
using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.Result)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public sealed class ResultCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<ResultCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.Result;

        internal ResultCommand()
        {
        }

        /// <summary>
        /// amountOfDigits defaults to -1 and displayText to null; both are stored as given.
        /// </summary>
        public ResultCommand(byte placeId, string name, string unit, float value, ResultState status, ResultColor color, sbyte amountOfDigits = -1, string displayText = null)
        {
            PlaceId = placeId;
            Name = name;
            Unit = unit;
            Value = value;
            AmountOfDigits = amountOfDigits;
            Status = status;
            Color = color;
            DisplayText = displayText;
        }

        /// <summary>
        /// Narrows the double to float before delegating, so precision beyond float is lost; for
        /// example, 0.1 is stored as the nearest float, 0.100000001490116....
        /// </summary>
        public ResultCommand(byte placeId, string name, string unit, double value, ResultState status, ResultColor color, sbyte amountOfDigits = -1, string displayText = null) : this(placeId, name, unit, (float)value, status, color, amountOfDigits, displayText)
        {
        }

        #region Element properties

        public string Name { get; private set; }

        public string Unit { get; private set; }

        public sbyte AmountOfDigits { get; private set; }

        public float Value { get; private set; }

        public ResultState Status { get; private set; }

        public ResultColor Color { get; private set; }

        public string DisplayText { get; private set; }

        #endregion

        #region Command interface implementation

        /// <summary>
        /// Only checks that 2 + length bytes are present; the fields inside are not checked until
        /// Accept.
        /// </summary>
        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            if (networkBytes.Length < 2)
            {
                return false;
            }

            var length = networkBytes[1];
            if (networkBytes.Length < 2 + length)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The read order must match GetNetworkBytes exactly: place, name, unit, digits, value,
        /// state, color, display text. Each reader starts at byteCounter and leaves it after the
        /// field it read.
        /// </summary>
        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort byteCounter = 2;
            PlaceId = RvByte.Deserialize(networkBytes, ref byteCounter);
            Name = RvString.Deserialize(networkBytes, ref byteCounter);
            Unit = RvString.Deserialize(networkBytes, ref byteCounter);
            AmountOfDigits = RvSbyte.Deserialize(networkBytes, ref byteCounter);
            Value = RvSingle.Deserialize(networkBytes, ref byteCounter);
            // State and color stay raw until every field has been read, and are converted
            // afterwards.
            var rawState = RvByte.Deserialize(networkBytes, ref byteCounter);
            var rawColor = RvByte.Deserialize(networkBytes, ref byteCounter);
            DisplayText = RvString.Deserialize(networkBytes, ref byteCounter);

            // An undefined state or color throws RvpProtocolViolationException. The properties
            // assigned above are already updated when that happens.
            Status = ConvertState(rawState);
            Color = ConvertColor(rawColor);

            return byteCounter;
        }

        public string RetrievePayloadInformation()
        {
            // Formats the main fields on one line for logging.
            return $"{GetType().Name} -> {Name} ({Unit}), placeId:{PlaceId}, value:{Value}, status:{Status}, digits:{AmountOfDigits}, customText:{DisplayText}";
        }

        #endregion

        #region Element properties

        public byte PlaceId { get; private set; }

        #endregion

        /// <summary>
        /// Nested Combine calls run innermost first, so the payload starts with PlaceId and ends
        /// with DisplayText. Status and Color go in as their byte values.
        /// </summary>
        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            var payload =
                ByteArrayUtility.Combine(
                    ByteArrayUtility.Combine(
                        ByteArrayUtility.Combine(
                            ByteArrayUtility.Combine(
                                ByteArrayUtility.Combine(
                                    ByteArrayUtility.Combine(
                                        ByteArrayUtility.Combine(
                                            PlaceId,
                                            RvString.Serialize(Name)),
                                        RvString.Serialize(Unit)),
                                    RvSbyte.Serialize(AmountOfDigits)),
                                RvSingle.Serialize(Value)),
                            (byte)Status),
                        (byte)Color),
                    RvString.Serialize(DisplayText));

            // Puts the command byte and the payload length in front; the receiver's CanAccept uses
            // that length to wait for the whole payload.
            return ByteArrayUtility.Combine(ByteArrayUtility.Combine((byte)CommandId, (byte)payload.Length), payload);
        }

        #region Private helper

        /// <summary>
        /// Accepts only values that name a ResultState member; otherwise it throws with the raw
        /// value in Data.
        /// </summary>
        private static ResultState ConvertState(byte rawValue)
        {
            if (Enum.IsDefined(typeof (ResultState), rawValue))
            {
                return (ResultState) rawValue;
            }

            throw new RvpProtocolViolationException($"Result state with value {rawValue} is not valid.")
            {
                Data =
                {
                    {"CommandId", $"{(byte) RemoteViewerCommand.Result:X2}"},
                    {"CommandName", $"{RemoteViewerCommand.Result}"},
                    {"RawResultStateValue", rawValue},
                },
            };
        }

        /// <summary>
        /// Accepts only values that name a ResultColor member; otherwise it throws with the raw
        /// value in Data.
        /// </summary>
        private static ResultColor ConvertColor(byte rawValue)
        {
            if (Enum.IsDefined(typeof (ResultColor), rawValue))
            {
                return (ResultColor) rawValue;
            }

            throw new RvpProtocolViolationException($"Result color with value {rawValue} is not valid.")
            {
                Data =
                {
                    {"CommandId", $"{(byte) RemoteViewerCommand.Result:X2}"},
                    {"CommandName", $"{RemoteViewerCommand.Result}"},
                    {"RawResultColorValue", rawValue},
                },
            };
        }

        #endregion

        #region Equality members

        public bool Equals(ResultCommand other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // string.Equals compares ordinally and treats two nulls as equal. Value uses
            // float.Equals, under which NaN equals NaN, unlike the == operator.
            return PlaceId == other.PlaceId && string.Equals(Name, other.Name) && string.Equals(Unit, other.Unit) &&
                   AmountOfDigits == other.AmountOfDigits && Value.Equals(other.Value) && Status == other.Status &&
                   other.Color == Color && string.Equals(DisplayText, other.DisplayText);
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

            return Equals((ResultCommand) obj);
        }

        /// <summary>
        /// Folds the same fields Equals uses by multiplying by 397 and XORing, with null strings
        /// contributing 0. unchecked lets the multiplications wrap on int overflow instead of
        /// throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = PlaceId.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Unit != null ? Unit.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ AmountOfDigits.GetHashCode();
                hashCode = (hashCode * 397) ^ Value.GetHashCode();
                hashCode = (hashCode * 397) ^ Status.GetHashCode();
                hashCode = (hashCode * 397) ^ Color.GetHashCode();
                hashCode = (hashCode * 397) ^ (DisplayText != null ? DisplayText.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Static object.Equals handles nulls before delegating to the overridden Equals.
        /// </summary>
        public static bool operator ==(ResultCommand left, ResultCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ResultCommand left, ResultCommand right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
