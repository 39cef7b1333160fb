using System;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    /// <summary>
    /// Flags a warning on a sample channel during a measurement. Frame (this build's layout): command
    /// id, length byte 0x02, place id, channel id. Left out at the Slim level, like samples.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.Warning)]
    [InteractionLevelSupport(InteractionLevel.Normal)]
    public sealed class WarningCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<WarningCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.Warning;

        internal WarningCommand()
        {
        }

        public WarningCommand(byte placeId, byte channelId)
        {
            PlaceId = placeId;
            ChannelId = channelId;
        }

        public byte PlaceId { get; private set; }

        public byte ChannelId { get; private set; }

        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            // Payload is exactly place id and channel id, 2 bytes.
            return FixedLengthFrame.CanAccept(networkBytes, CommandId, 2);
        }

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort offset = 2;
            PlaceId = RvByte.Deserialize(networkBytes, ref offset);
            ChannelId = RvByte.Deserialize(networkBytes, ref offset);
            // Returns 4: two header bytes plus two payload bytes.
            return offset;
        }

        public string RetrievePayloadInformation()
        {
            return $"{GetType().Name} -> placeId:{PlaceId}, channelId:{ChannelId}";
        }

        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            // The literal 2 must match the length CanAccept expects.
            return new[] { CommandId.AsByte(), (byte)2, PlaceId, ChannelId };
        }

        public bool Equals(WarningCommand other)
        {
            return !(other is null) && PlaceId == other.PlaceId && ChannelId == other.ChannelId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WarningCommand);
        }

        public override int GetHashCode()
        {
            // Place 1, channel 3 hashes to 397 ^ 3 = 398.
            return (PlaceId * 397) ^ ChannelId;
        }
    }
}
