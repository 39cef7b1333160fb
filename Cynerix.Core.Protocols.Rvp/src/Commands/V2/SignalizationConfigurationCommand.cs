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
    ///     Command enables the device to set the signalization options to be available on the remote viewer for a
    ///     protocol.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.SignalizationConfiguration)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public sealed class SignalizationConfigurationCommand : IRvpDeserializableCommand, ILoggableCommand,
        IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<SignalizationConfigurationCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.SignalizationConfiguration;

        /// <summary>
        ///     Empty default constructor.
        /// </summary>
        internal SignalizationConfigurationCommand()
        {
        }

        /// <summary>
        ///     Constructor with parameter.
        /// </summary>
        /// <param name="placeId"> Place ID of configuration. </param>
        /// <param name="availableSignalizationTypes"> Collection of available signalization types. </param>
        /// <exception cref="System.ArgumentNullException">
        ///     Thrown when the given collection of available signalization
        ///     types is NULL.
        /// </exception>
        public SignalizationConfigurationCommand(byte placeId, SignalizationType[] availableSignalizationTypes)
        {
            this.PlaceId = placeId;
            // Unlike SignalizationCommand, an empty array and repeated types are accepted here;
            // only null is rejected.
            this.SignalizationTypes = availableSignalizationTypes;

            if (availableSignalizationTypes == null)
            {
                throw new ArgumentNullException(nameof(availableSignalizationTypes),
                    "The collection of available signalization types cannot be NULL.")
                    {Data = {{"PlaceID", this.PlaceId}}};
            }
        }

        /// <summary>
        ///     Collection of available signalization types
        /// </summary>
        public SignalizationType[] SignalizationTypes { get; private set; }

        // Deserializable commands will provide the implementation for the busy check and accept
        // methods with the IRvpDeserializableCommand interface.

        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            if (networkBytes.Length < 2)
            {
                return false; // Command length information is missing.
            }

            // The length byte excludes the id and length bytes themselves. For example, a length
            // of 4 needs at least 6 bytes.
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

            // Determine the amount of signalization types which we expect in the packet.
            byte signalizationTypesCount = RvByte.Deserialize(networkBytes, ref startIndex);
            // One byte per type follows the count. A count of zero leaves an empty array.
            this.SignalizationTypes = new SignalizationType[signalizationTypesCount];

            for (int i = 0; i < signalizationTypesCount; i++)
            {
                byte rawType = RvByte.Deserialize(networkBytes, ref startIndex);
                // Each byte must be a defined SignalizationType, otherwise
                // RvpProtocolViolationException aborts the whole command.
                this.SignalizationTypes[i] = this.ConvertSignalizationType(rawType);
            }

            // The returned index is the total number of bytes consumed. For example, three types
            // give 2 + 1 + 1 + 3 = 7.
            return startIndex;
        }

        /// <summary>
        ///     Method provides information about the payload data which was sent or received with this command.
        ///     Method is helpful for printing log messages.
        /// </summary>
        /// <returns> A string that contains all information about the payload of this command. </returns>
        public string RetrievePayloadInformation()
        {
            // SignalizationTypes stays null on an instance from the internal constructor until
            // Accept runs, and logging then shows "none". An empty array logs an empty list.
            string signalizationTypes = string.Join(", ",
                this.SignalizationTypes?.Select(l => l.ToString()) ?? new[] {"none"});

            return $"{this.GetType().Name} -> placeId:{this.PlaceId}, signalization types:{signalizationTypes}";
        }

        /// <summary>
        ///     Place ID.
        /// </summary>
        public byte PlaceId { get; private set; }

        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            // The payload is PlaceId, count, then one byte per type. The checked casts throw
            // OverflowException instead of truncating.
            byte[] networkBytes = this.PlaceId.Combine(checked((byte)this.SignalizationTypes.Length));

            foreach (SignalizationType type in this.SignalizationTypes)
            {
                networkBytes = networkBytes.Combine((byte) type);
            }

            // The payload length is 2 + n bytes, so more than 253 types overflow the length byte.
            return ((byte) CommandId).Combine(checked ((byte) networkBytes.Length)).Combine(networkBytes);
        }
        
        private SignalizationType ConvertSignalizationType(byte rawValue)
        {
            // Passing a byte to Enum.IsDefined requires SignalizationType to have byte as its
            // underlying type; otherwise it throws ArgumentException.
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

        /// <inheritdoc />
        public bool Equals(SignalizationConfigurationCommand other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Types compare element by element, in order, so the same set listed differently is
            // unequal. Two null arrays are equal.
            return this.PlaceId == other.PlaceId &&
                   StructuralComparisons.StructuralEqualityComparer.Equals(this.SignalizationTypes, other.SignalizationTypes);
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

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((SignalizationConfigurationCommand) obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // The structural hash keeps hashing consistent with Equals. A null array hashes as
                // 0.
                return (this.PlaceId.GetHashCode() * 397) ^ (this.SignalizationTypes != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode(this.SignalizationTypes) : 0);
            }
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="left">Left operand</param>
        /// <param name="right">Right operand</param>
        /// <returns>True if operands are equal, false otherwise</returns>
        public static bool operator ==(SignalizationConfigurationCommand left, SignalizationConfigurationCommand right)
        {
            // Static object.Equals handles null operands before calling the override.
            return Equals(left, right);
        }

        /// <summary>
        /// Non-equality operator
        /// </summary>
        /// <param name="left">Left operand</param>
        /// <param name="right">Right operand</param>
        /// <returns>True if operands are not equal, false otherwise</returns>
        public static bool operator !=(SignalizationConfigurationCommand left, SignalizationConfigurationCommand right)
        {
            return !Equals(left, right);
        }
    }
}
