/*
 * Asks a place to remove display configurations: all of them, or only the text areas or the result
 * areas. The frame is four bytes: command, length 2, place id, then the area type byte. CanAccept
 * waits for four bytes and throws on any other length, Accept reads the place and then the area,
 * and GetNetworkBytes writes them in that order. Equality and hashing combine PlaceId and
 * AreaType.
 */
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Exceptions;
using Cynerix.Core.Protocols.Rvp.Utilities;
using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.RemoveDisplayConfigurations)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public sealed class RemoveDisplayConfigurationsCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<RemoveDisplayConfigurationsCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.RemoveDisplayConfigurations;

        /// <summary>
        /// These are the wire values of the area byte; 0 selects every area.
        /// </summary>
        public enum AreaTypes : byte
        {
            AllAreas = 0,
            TextAreas = 1,
            ResultAreas = 2,
        }

        internal RemoveDisplayConfigurationsCommand()
        {
        }

        /// <summary>
        /// Passing 0 selects AllAreas.
        /// </summary>
        public RemoveDisplayConfigurationsCommand(byte placeId) : this(placeId, 0)
        {
        }

        public RemoveDisplayConfigurationsCommand(byte placeId, AreaTypes areaType)
        {
            PlaceId = placeId;
            AreaType = areaType;
        }

        #region Command interface implementation

        /// <summary>
        /// Returns false until four bytes are buffered. After that, a length byte other than 2
        /// throws, with the expected and actual lengths in Data.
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
            // The raw byte is cast without checking it against AreaTypes, so a value such as 7 is
            // kept as an unnamed AreaTypes value and no error is raised.
            AreaType = (AreaTypes)RvByte.Deserialize(networkBytes, ref byteCounter);

            // Returns 4 for a well-formed frame.
            return byteCounter;
        }

        public string RetrievePayloadInformation()
        {
            return $"{GetType().Name} -> placeId:{PlaceId}, removeDisplayConfigurationType:{AreaType}";
        }

        #endregion

        #region Element properties

        public byte PlaceId { get; private set; }

        public AreaTypes AreaType { get; private set; }

        #endregion

        /// <summary>
        /// For place 2 and TextAreas the bytes are the command byte, 2, 2, 1.
        /// </summary>
        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            return new[]
            {
                (byte) CommandId,
                (byte) 2,
                PlaceId,
                (byte) AreaType,
            };
        }

        #region Equality members

        public bool Equals(RemoveDisplayConfigurationsCommand other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return PlaceId == other.PlaceId && AreaType == other.AreaType;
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

            return Equals((RemoveDisplayConfigurationsCommand) obj);
        }

        /// <summary>
        /// Same mixing as the other commands: PlaceId 1 with ResultAreas gives 397 ^ 2 = 399.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (PlaceId.GetHashCode() * 397) ^ (byte)AreaType;
            }
        }

        /// <summary>
        /// Static object.Equals handles nulls before delegating to the overridden Equals.
        /// </summary>
        public static bool operator ==(RemoveDisplayConfigurationsCommand left, RemoveDisplayConfigurationsCommand right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(RemoveDisplayConfigurationsCommand left, RemoveDisplayConfigurationsCommand right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
