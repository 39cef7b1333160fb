/*
 * Assigns names to places. The payload is a count byte followed, for each place, by its id byte
 * and its name as an RvString. The public constructor rejects null or empty arrays, and
 * GetNetworkBytes puts the command byte and the payload length in front of the combined payload.
 * On receipt, CanAccept waits until the whole declared payload is buffered, and Accept rebuilds
 * the Places array in the same order. Equality compares the arrays element by element.
 */
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Utilities;
using System;
using System.Collections;
using System.Linq;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.PlaceAssignment)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public sealed class PlaceAssignmentCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpInputData, IRvpSerializableCommand, IEquatable<PlaceAssignmentCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.PlaceAssignment;

        internal PlaceAssignmentCommand()
        {
        }

        /// <summary>
        /// Throws ArgumentNullException for null and ArgumentException for a zero-length array, so
        /// a command built here holds at least one place.
        /// </summary>
        public PlaceAssignmentCommand(PlaceConfiguration[] places)
        {
            Places = places;

            if (places == null)
            {
                throw new ArgumentNullException(nameof(places), "The place configurations cannot be NULL.");
            }

            if (!places.Any())
            {
                throw new ArgumentException("The place configurations cannot be empty.", nameof(places));
            }
        }

        #region Element properties

        /// <summary>
        /// Null on an instance made by the internal constructor until Accept runs;
        /// RetrievePayloadInformation and GetHashCode allow for that.
        /// </summary>
        public PlaceConfiguration[] Places { get; private set; }

        #endregion

        #region Command interface implementation

        /// <summary>
        /// Only checks that the declared payload is fully present: a length byte of 12 needs at
        /// least 14 bytes. The place count inside the payload is not checked against that length
        /// here.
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

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort byteCounter = 2;

            // Count of places
            var count = RvByte.Deserialize(networkBytes, ref byteCounter);

            // Create place array with the count
            Places = new PlaceConfiguration[count];

            // Deserialize each place
            for (var i = 0; i < count; i++)
            {
                // The id comes first and the name second, mirroring GetNetworkBytes; reading them
                // in the other order would misread every following place.
                var placeId = RvByte.Deserialize(networkBytes, ref byteCounter);
                var placeName = RvString.Deserialize(networkBytes, ref byteCounter);

                Places[i] = new PlaceConfiguration(placeId, placeName);
            }

            // This is the position after the last name, which is the header plus every byte the
            // loop consumed.
            return byteCounter;
        }

        /// <summary>
        /// Lists each place as [placeId:.., name:..], or "none" when Places has not been set.
        /// </summary>
        public string RetrievePayloadInformation()
        {
            var places = Places != null
                ? string.Join(", ", Places.Select(p => $"[placeId:{p.Id}, name:{p.Name}]"))
                : "none";

            return GetType().Name + " -> places:" + places;
        }

        /// <summary>
        /// Grows the payload one place at a time, starting with the count byte and then appending
        /// each id and serialized name. Two places give count, id1, name1, id2, name2.
        /// </summary>
        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            var payload = new[]
            {
                (byte) Places.Length,
            };

            foreach (var p in Places)
            {
                payload = ByteArrayUtility.Combine(ByteArrayUtility.Combine(payload, p.Id), RvString.Serialize(p.Name));
            }

            // The length byte is the payload size, so the receiver's CanAccept waits for exactly
            // these bytes after the two-byte header.
            return ByteArrayUtility.Combine(ByteArrayUtility.Combine((byte) CommandId, (byte) payload.Length), payload);
        }

        #endregion

        #region Equality members

        public bool Equals(PlaceAssignmentCommand other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // StructuralEqualityComparer compares the arrays position by position using each
            // PlaceConfiguration's own Equals. The same places in a different order are not equal,
            // and two null arrays count as equal.
            return StructuralComparisons.StructuralEqualityComparer.Equals(Places, other.Places);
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

            return Equals((PlaceAssignmentCommand) obj);
        }

        /// <summary>
        /// Hashes the array contents structurally to match Equals; a null array hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            // ReSharper disable once NonReadonlyMemberInGetHashCode
            return Places != null ? StructuralComparisons.StructuralEqualityComparer.GetHashCode(Places) : 0;
        }

        /// <summary>
        /// Static object.Equals handles nulls before delegating to the overridden Equals.
        /// </summary>
        public static bool operator ==(PlaceAssignmentCommand left, PlaceAssignmentCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(PlaceAssignmentCommand left, PlaceAssignmentCommand right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
