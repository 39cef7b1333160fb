/*
 * Represents one protocol command that adds a result-area configuration, made of an area id and
 * named items with units, to a place identified by a byte. On the wire the command is one id byte,
 * one payload-length byte, then the place id, the area id, an item count and a name and unit
 * string for each item. CanAccept checks that the buffer holds the whole frame before Accept
 * parses it. GetNetworkBytes builds the same layout in reverse. Equality and hashing compare the
 * place id and the area configuration.
 */
namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    using System;
    using System.Linq;
    using Elements;
    using Model;
    using Utilities;

    [CommandFactory.CommandIdentifier(RemoteViewerCommand.AddDisplayResultAreaConfiguration)]
    [InteractionLevelSupport(
        InteractionLevel.Normal,
        InteractionLevel.Slim)]
    public sealed class AddDisplayResultAreaConfigurationCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<AddDisplayResultAreaConfigurationCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.AddDisplayResultAreaConfiguration;

        /// <summary>
        /// Leaves both properties unset; Accept fills them in afterwards.
        /// </summary>
        internal AddDisplayResultAreaConfigurationCommand()
        {
            // Used for de-serialization.
        }

        public AddDisplayResultAreaConfigurationCommand(byte placeId, ResultArea areaConfiguration)
        {
            // Assigned before the null check so the exception's Data can carry the place id.
            PlaceId = placeId;
            AreaConfiguration = areaConfiguration;

            if (areaConfiguration == null)
            {
                throw new ArgumentNullException(nameof(areaConfiguration), @"The display area configuration cannot be NULL.")
                          {
                              Data =
                                  {
                                      { "PlaceID", PlaceId }
                                  }
                          };
            }
        }

        public ResultArea AreaConfiguration { get; private set; }

        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            // Without the id and length bytes there is no length to read yet.
            if (networkBytes.Length < 2)
            {
                return false;
            }

            // Example: a length byte of 5 needs at least 7 bytes in total, counting the id and
            // length bytes.
            var payloadLength = networkBytes[1];

            return networkBytes.Length >= 2 + payloadLength;
        }

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            // Starts past the command id and length bytes, which CanAccept has already checked.
            ushort cursor = 2;

            PlaceId = RvByte.Deserialize(networkBytes, ref cursor);

            var areaId = RvByte.Deserialize(networkBytes, ref cursor);
            var areaItemLength = RvByte.Deserialize(networkBytes, ref cursor);

            // An item count of zero gives an empty array and an area with no items.
            var areaItems = new ResultArea.AreaItem[areaItemLength];
            for (var i = 0; i < areaItemLength; i++)
            {
                var areaItemName = RvString.Deserialize(networkBytes, ref cursor);
                var areaItemUnit = RvString.Deserialize(networkBytes, ref cursor);

                areaItems[i] = new ResultArea.AreaItem(areaItemName, areaItemUnit);
            }

            AreaConfiguration = new ResultArea(areaId, areaItems);

            // The cursor now points just past the parsed payload, so the value returned is the
            // number of bytes consumed.
            return cursor;
        }

        public string RetrievePayloadInformation()
        {
            // A command built by the internal constructor has no configuration until Accept runs,
            // so the null case is logged as "no config".
            var areaInfo = AreaConfiguration != null
                               ? $"areaId:{AreaConfiguration.Id}, elementIds:{string.Join(", ", AreaConfiguration.Elements.Select(e => e.Name + " (" + e.Unit + ")"))}"
                               : "no config";

            return $"{GetType().Name} -> placeId:{PlaceId}, {areaInfo}";
        }

        public byte PlaceId { get; private set; }

        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            // The checked cast throws OverflowException when there are more than 255 items,
            // because the count must fit in one byte.
            var areaPayload = ByteArrayUtility.Combine(ByteArrayUtility.Combine(PlaceId, AreaConfiguration.Id), checked((byte)AreaConfiguration.Elements.Length));
            foreach (var areaItem in AreaConfiguration.Elements)
            {
                // Each item is added as its name string followed by its unit string, which is the
                // order Accept reads them in.
                areaPayload = ByteArrayUtility.Combine(ByteArrayUtility.Combine(areaPayload, RvString.Serialize(areaItem.Name)), RvString.Serialize(areaItem.Unit));
            }

            // The payload length must also fit in one byte, so a payload over 255 bytes throws
            // OverflowException here.
            return ByteArrayUtility.Combine(ByteArrayUtility.Combine((byte)CommandId, checked((byte)areaPayload.Length)), areaPayload);
        }

        public bool Equals(AddDisplayResultAreaConfigurationCommand other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Relies on the == defined for ResultArea.
            return PlaceId == other.PlaceId && AreaConfiguration == other.AreaConfiguration;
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

            // Rejects any object whose exact type differs.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AddDisplayResultAreaConfigurationCommand)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 mixes the place id into the hash, and a null area adds 0.
                return (PlaceId.GetHashCode() * 397) ^ (AreaConfiguration != null ? AreaConfiguration.GetHashCode() : 0);
            }
        }

        public static bool operator ==(AddDisplayResultAreaConfigurationCommand left, AddDisplayResultAreaConfigurationCommand right)
        {
            // The static object.Equals handles null operands and then calls the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(AddDisplayResultAreaConfigurationCommand left, AddDisplayResultAreaConfigurationCommand right)
        {
            return !Equals(left, right);
        }
    }
}
