using System;
using System.Collections;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    /// <summary>
    ///     Command enables the medical device to set the signalization (before protocol start) as well
    ///     as to update the signalization (during an ongoing protocol).
    /// </summary>
    /// <remarks>
    ///     Remarks: Sound configuration is omitted for now as it was perhaps not fully implemented on
    ///     wireless lid
    /// </remarks>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.Signalization)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    [Obsolete]
    public sealed class SignalizationCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData,
        IRvpSerializableCommand, IEquatable<SignalizationCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.Signalization;

        /// <summary>
        ///     Empty default constructor.
        /// </summary>
        internal SignalizationCommand()
        {
            // Starts as an empty array rather than null, so logging or serializing an instance
            // before Accept runs still works. Serializing it yields PlaceId 0 and a count of 0.
            this.SignalizationElements = new SignalizationOldElement[0];
        }

        /// <summary>
        ///     Constructor with parameter.
        /// </summary>
        /// <param name="placeId"> Place/Temperature block to which the data belongs </param>
        /// <param name="signalizationElements"> Collection of updated signalization elements </param>
        /// <exception cref="System.ArgumentNullException">
        ///     Thrown when the given collection of updated signalization elements is NULL.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        ///     Thrown when the given collection of updated signalization elements is empty.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        ///     Thrown when the given collection of updated signalization elements contains
        ///     elements more than once.
        /// </exception>
        public SignalizationCommand(byte placeId, SignalizationOldElement[] signalizationElements)
        {
            // The place id is stored before the checks so each exception below can carry it in
            // Data. A failed check still aborts construction.
            this.PlaceId = placeId;
            this.SignalizationElements = signalizationElements;

            if (signalizationElements == null)
            {
                throw new ArgumentNullException(nameof(signalizationElements),
                    "The collection of updated signalization elements cannot be NULL.")
                    {Data = {{"PlaceID", this.PlaceId}}};
            }

            if (!signalizationElements.Any())
            {
                throw new ArgumentException(
                    "The collection of updated signalization elements cannot be empty.",
                    nameof(signalizationElements))
                    {Data = {{"PlaceID", this.PlaceId}}};
            }

            // Duplicates are found by Type alone, so two elements with the same Type but different
            // States are rejected. Every repeated type is listed, comma-separated, in both the
            // message and Data.
            string[] duplicateSignalizationElements = signalizationElements
                .GroupBy(lc => lc.Type)
                .Select(gr => new {SignalizationElement = gr.Key, Amount = gr.Count()})
                .Where(vc => vc.Amount > 1)
                .Select(s => s.SignalizationElement.ToString())
                .ToArray();

            if (duplicateSignalizationElements.Any())
            {
                throw new ArgumentException(
                    "There are duplicate signalization elements to update. (" +
                    string.Join(", ", duplicateSignalizationElements) + ")")
                    {
                        Data =
                        {
                            {"PlaceID", this.PlaceId},
                            {"DuplicateSignalizationElements", string.Join(", ", duplicateSignalizationElements)}
                        }
                    };
            }
        }

        /// <summary>
        ///     Collection of signalization elements to update.
        /// </summary>
        public SignalizationOldElement[] SignalizationElements { get; private set; }

        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            // With fewer than two bytes, the length byte at index 1 is not yet present, so the
            // command is reported as incomplete.
            if (networkBytes.Length < 2)
            {
                return false; // Command length information is missing.
            }
            // The length byte counts only the payload after the two header bytes. For example, a
            // length of 5 needs at least 7 bytes in the buffer.
            byte commandLength = networkBytes[1];
            // Total number of bytes we need to see:
            //    Command Byte(CommandID), Command length(1B),
            //          payload(1B PlaceID + other)
            return networkBytes.Length >= 2 + commandLength;
        }

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort startIndex = 2; // command id and command length has already been checked.

            this.PlaceId = RvByte.Deserialize(networkBytes, ref startIndex);

            byte setElementsCount = RvByte.Deserialize(networkBytes, ref startIndex);
            // Unlike the constructor, this path accepts a count of zero and repeated types.
            this.SignalizationElements = new SignalizationOldElement[setElementsCount];

            for (int i = 0; i < setElementsCount; i++)
            {
                // Each element is two bytes, type then state. This is the same order
                // GetNetworkBytes writes.
                byte rawType = RvByte.Deserialize(networkBytes, ref startIndex);
                byte rawState = RvByte.Deserialize(networkBytes, ref startIndex);

                this.SignalizationElements[i] = new SignalizationOldElement(
                    this.ConvertSignalizationType(rawType), this.ConvertSignalizationState(rawState));
            }

            // The returned index is the number of bytes consumed from the start of the buffer. For
            // example, two elements give 2 + 1 + 1 + 2*2 = 8.
            return startIndex;
        }

        /// <summary>
        ///     Method provides information about the payload data which was sent or received with this command.
        ///     Method is helpful for printing log messages.
        /// </summary>
        /// <returns> A string that contains all information about the payload of this command. </returns>
        public string RetrievePayloadInformation()
        {
            // The "none" fallback applies only when the array is null. An empty array logs an
            // empty list.
            string signalizationElements = string.Join(", ",
                this.SignalizationElements?.Select(
                    l => l.Type + " (" + l.State + ")") ??
                new[] {"none"});

            return $"{this.GetType().Name} -> placeId:{this.PlaceId}, signalization elements:{signalizationElements}";
        }

        ///<summary>Place ID</summary>
        public byte PlaceId { get; private set; }

        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            // The payload is PlaceId, element count, then one type/state byte pair per element.
            // The checked casts throw OverflowException instead of wrapping.
            byte[] networkBytes = this.PlaceId.Combine(checked ((byte) this.SignalizationElements.Length));

            foreach (SignalizationOldElement element in this.SignalizationElements)
            {
                networkBytes = networkBytes.Combine((byte) element.Type).Combine((byte) element.State);
            }

            // The length byte covers the payload only. The payload is 2 + 2n bytes, so 127
            // elements give 256 and overflow; at most 126 elements fit.
            return ((byte) CommandId).Combine(checked ((byte) networkBytes.Length)).Combine(networkBytes);
        }

        private SignalizationType ConvertSignalizationType(byte rawValue)
        {
            // Passing a byte to Enum.IsDefined requires SignalizationType to have byte as its
            // underlying type. Otherwise it throws ArgumentException instead of rejecting the
            // value.
            if (Enum.IsDefined(typeof(SignalizationType), rawValue))
            {
                return (SignalizationType) rawValue;
            }

            throw new RvpProtocolViolationException($"Signalization type with value {rawValue} is not valid.")
            {
                Data =
                {
                    {"CommandId", $"{CommandId.AsByte():X2}"},
                    {"CommandName", $"{CommandId}"},
                    {"RawSignalizationTypeValue", rawValue}
                }
            };
        }

        private SignalizationState ConvertSignalizationState(byte rawValue)
        {
            // The same rule applies here: SignalizationState must have byte as its underlying type
            // for this check to work.
            if (Enum.IsDefined(typeof(SignalizationState), rawValue))
            {
                return (SignalizationState) rawValue;
            }

            throw new RvpProtocolViolationException($"Signalization state with value {rawValue} is not valid.")
            {
                Data =
                {
                    {"CommandId", $"{CommandId.AsByte():X2}"},
                    {"CommandName", $"{CommandId}"},
                    {"RawSignalizationStateValue", rawValue}
                }
            };
        }

        /// <inheritdoc />
        public bool Equals(SignalizationCommand other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Arrays compare element by element, in order, using each element's Equals. The same
            // elements in a different order are unequal, and two null arrays are equal.
            return this.PlaceId == other.PlaceId &&
                   StructuralComparisons.StructuralEqualityComparer.Equals(this.SignalizationElements, other.SignalizationElements);
        }

        /// <inheritdoc />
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

            // An exact type match keeps equality symmetric.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((SignalizationCommand) obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the structural hash so that commands equal under Equals also hash the same.
                // A null array hashes as 0.
                return (this.PlaceId.GetHashCode() * 397) ^ (this.SignalizationElements != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode(this.SignalizationElements) : 0);
            }
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="left">Left operand</param>
        /// <param name="right">Right operand</param>
        /// <returns>True if operands are equal, false otherwise</returns>
        public static bool operator ==(SignalizationCommand left, SignalizationCommand right)
        {
            // Static object.Equals handles null operands before calling the override, so comparing
            // with null does not throw.
            return Equals(left, right);
        }

        /// <summary>
        /// Non-equality operator
        /// </summary>
        /// <param name="left">Left operand</param>
        /// <param name="right">Right operand</param>
        /// <returns>True if operands are not equal, false otherwise</returns>
        public static bool operator !=(SignalizationCommand left, SignalizationCommand right)
        {
            return !Equals(left, right);
        }
    }
}
