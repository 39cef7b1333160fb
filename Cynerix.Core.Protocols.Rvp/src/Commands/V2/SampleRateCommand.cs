using System;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    /// <summary>
    /// Tells the viewer the interval between two samples of a place. Frame (this build's layout):
    /// command id, length byte 0x03, place id, interval in milliseconds (RvInt16). Like samples, it is
    /// left out at the Slim level, which shows no chart.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.SampleRate)]
    [InteractionLevelSupport(InteractionLevel.Normal)]
    public sealed class SampleRateCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<SampleRateCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.SampleRate;

        internal SampleRateCommand()
        {
        }

        public SampleRateCommand(byte placeId, TimeSpan sampleInterval)
        {
            PlaceId = placeId;
            SampleInterval = sampleInterval;
        }

        public byte PlaceId { get; private set; }

        public TimeSpan SampleInterval { get; private set; }

        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            // Fixed 3-byte payload: place id and a 2-byte interval.
            return FixedLengthFrame.CanAccept(networkBytes, CommandId, 3);
        }

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort offset = 2;
            PlaceId = RvByte.Deserialize(networkBytes, ref offset);
            // Signed 16-bit milliseconds, so the wire covers -32768 to 32767 ms.
            SampleInterval = TimeSpan.FromMilliseconds(RvInt16.Deserialize(networkBytes, ref offset));
            return offset;
        }

        public string RetrievePayloadInformation()
        {
            return $"{GetType().Name} -> placeId:{PlaceId}, interval:{SampleInterval.TotalMilliseconds}ms";
        }

        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            // checked throws OverflowException above 32767 ms instead of wrapping; fractions are
            // truncated, so 1.9 ms goes out as 1.
            return CommandId.AsByte().Combine(3).Combine(PlaceId).Combine(RvInt16.Serialize(checked((short)SampleInterval.TotalMilliseconds)));
        }

        public bool Equals(SampleRateCommand other)
        {
            // Compares full TimeSpans, so a sub-millisecond interval does not equal its read-back.
            return !(other is null) && PlaceId == other.PlaceId && SampleInterval == other.SampleInterval;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SampleRateCommand);
        }

        public override int GetHashCode()
        {
            return (PlaceId * 397) ^ SampleInterval.GetHashCode();
        }
    }
}
