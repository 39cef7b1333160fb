using System;
using System.Collections;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    /// <summary>
    /// Declares the sample channels of a place. Frame (this build's layout): command id, payload
    /// length, place id, channel count, one id byte per channel. Left out at the Slim level, like
    /// samples.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.SamplingConfiguration)]
    [InteractionLevelSupport(InteractionLevel.Normal)]
    public sealed class SamplingConfigurationCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<SamplingConfigurationCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.SamplingConfiguration;

        internal SamplingConfigurationCommand()
        {
        }

        public SamplingConfigurationCommand(byte placeId, ChannelConfiguration[] channelConfigurations)
        {
            PlaceId = placeId;
            // Stored as given; a null array makes GetNetworkBytes throw.
            ChannelConfigurations = channelConfigurations;
        }

        public byte PlaceId { get; private set; }

        public ChannelConfiguration[] ChannelConfigurations { get; private set; }

        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            // Variable length: waits for 2 header bytes plus the length in byte 1, e.g. 2 + 4 = 6
            // bytes for two channels.
            return networkBytes.Length >= 2 && networkBytes.Length >= 2 + networkBytes[1];
        }

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort offset = 2;
            PlaceId = RvByte.Deserialize(networkBytes, ref offset);
            // The count byte sizes the array, so at most 255 channels are read.
            ChannelConfigurations = new ChannelConfiguration[RvByte.Deserialize(networkBytes, ref offset)];
            for (var i = 0; i < ChannelConfigurations.Length; i++)
            {
                // Each channel travels as its id byte only.
                ChannelConfigurations[i] = new ChannelConfiguration(RvByte.Deserialize(networkBytes, ref offset));
            }

            return offset;
        }

        public string RetrievePayloadInformation()
        {
            // Logs "none" for a null array, so a command not yet filled can still be logged.
            return $"{GetType().Name} -> placeId:{PlaceId}, channels:{string.Join(", ", ChannelConfigurations?.Select(c => c.Id.ToString()) ?? new[] { "none" })}";
        }

        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            // checked throws above 255 channels rather than wrapping the count.
            var payload = PlaceId.Combine(checked((byte)ChannelConfigurations.Length)).Combine(ChannelConfigurations.Select(c => c.Id).ToArray());
            // Payload length must fit one byte; with place and count bytes that leaves room for
            // 253 channels.
            return ((byte)CommandId).Combine(checked((byte)payload.Length)).Combine(payload);
        }

        public bool Equals(SamplingConfigurationCommand other)
        {
            return !(other is null) && PlaceId == other.PlaceId &&
                   StructuralComparisons.StructuralEqualityComparer.Equals(ChannelConfigurations, other.ChannelConfigurations);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SamplingConfigurationCommand);
        }

        public override int GetHashCode()
        {
            // PlaceId alone is hashed, consistent with Equals.
            return PlaceId;
        }
    }
}
