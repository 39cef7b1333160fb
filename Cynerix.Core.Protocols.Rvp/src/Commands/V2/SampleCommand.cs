using System;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    /// <summary>
    /// One sample of a channel during a measurement, drawn on the chart. Frame (this build's layout):
    /// command id, length byte 0x06, place id, channel id, value (RvSingle). Left out at the Slim
    /// level, which shows no chart.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.Sample)]
    [InteractionLevelSupport(InteractionLevel.Normal)]
    public sealed class SampleCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<SampleCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.Sample;

        /// <summary>
        /// Leaves every property at its default until Accept fills it.
        /// </summary>
        internal SampleCommand()
        {
        }

        public SampleCommand(byte placeId, byte channelId, float value)
        {
            PlaceId = placeId;
            ChannelId = channelId;
            Value = value;
        }

        public byte PlaceId { get; private set; }

        public byte ChannelId { get; private set; }

        public float Value { get; private set; }

        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            // Fixed 6-byte payload after the 2-byte header: place, channel and a 4-byte value.
            return FixedLengthFrame.CanAccept(networkBytes, CommandId, 6);
        }

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            // Skips the command id and length byte, which CanAccept already checked.
            ushort offset = 2;
            PlaceId = RvByte.Deserialize(networkBytes, ref offset);
            ChannelId = RvByte.Deserialize(networkBytes, ref offset);
            Value = RvSingle.Deserialize(networkBytes, ref offset);
            // Bytes consumed: 2 header plus 6 payload, so 8.
            return offset;
        }

        public string RetrievePayloadInformation()
        {
            return $"{GetType().Name} -> placeId:{PlaceId}, channelId:{ChannelId}, value:{Value}";
        }

        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            // The length byte 6 must match CanAccept; adding a field means changing both.
            return CommandId.AsByte().Combine(6).Combine(PlaceId).Combine(ChannelId).Combine(RvSingle.Serialize(Value));
        }

        public bool Equals(SampleCommand other)
        {
            // float.Equals treats NaN as equal to NaN, unlike ==, so Equals stays reflexive.
            return !(other is null) && PlaceId == other.PlaceId && ChannelId == other.ChannelId && Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SampleCommand);
        }

        public override int GetHashCode()
        {
            return (PlaceId * 397) ^ (ChannelId << 8) ^ Value.GetHashCode();
        }
    }
}
