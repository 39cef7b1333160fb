using System;
using Cynerix.Core.Protocols.Rvp.Commands.Elements;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using Cynerix.Core.Protocols.Rvp.Utilities;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2
{
    /// <summary>
    /// Tells the viewer that a measurement starts on a place. Frame (this build's layout): command id,
    /// payload length, place id, measurement id, timestamp as year (RvInt16), month, day, hour,
    /// minute, second, then the heat number (RvString). The timestamp keeps whole seconds.
    /// </summary>
    [CommandFactory.CommandIdentifier(RemoteViewerCommand.StartOfMeasurement)]
    [InteractionLevelSupport(InteractionLevel.Normal, InteractionLevel.Slim)]
    public sealed class StartMeasurementCommand : IRvpDeserializableCommand, ILoggableCommand, IRvpPlaceInputData, IRvpSerializableCommand, IEquatable<StartMeasurementCommand>
    {
        private const RemoteViewerCommand CommandId = RemoteViewerCommand.StartOfMeasurement;

        internal StartMeasurementCommand()
        {
        }

        public StartMeasurementCommand(byte placeId, byte measurementId, DateTime timestamp, string heatNumber)
        {
            PlaceId = placeId;
            MeasurementId = measurementId;
            Timestamp = timestamp;
            HeatNumber = heatNumber;
        }

        public byte PlaceId { get; private set; }

        public byte MeasurementId { get; private set; }

        public DateTime Timestamp { get; private set; }

        public string HeatNumber { get; private set; }

        bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
        {
            // Variable length: waits for 2 header bytes plus the length given in byte 1.
            return networkBytes.Length >= 2 && networkBytes.Length >= 2 + networkBytes[1];
        }

        ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
        {
            ushort offset = 2;
            PlaceId = RvByte.Deserialize(networkBytes, ref offset);
            MeasurementId = RvByte.Deserialize(networkBytes, ref offset);
            // Year precedes the single-byte fields and is read as signed 16-bit.
            var year = RvInt16.Deserialize(networkBytes, ref offset);
            var month = RvByte.Deserialize(networkBytes, ref offset);
            var day = RvByte.Deserialize(networkBytes, ref offset);
            var hour = RvByte.Deserialize(networkBytes, ref offset);
            var minute = RvByte.Deserialize(networkBytes, ref offset);
            var second = RvByte.Deserialize(networkBytes, ref offset);
            // Throws ArgumentOutOfRangeException for impossible dates such as month 0; the
            // result's Kind is Unspecified.
            Timestamp = new DateTime(year, month, day, hour, minute, second);
            // The heat number starts at offset 11, after the 9 fixed payload bytes.
            HeatNumber = RvString.Deserialize(networkBytes, ref offset);
            return offset;
        }

        public string RetrievePayloadInformation()
        {
            return $"{GetType().Name} -> placeId:{PlaceId}, measurementId:{MeasurementId}, timestamp:{Timestamp:s}, heatnumber:{HeatNumber}";
        }

        byte[] IRvpSerializableCommand.GetNetworkBytes()
        {
            // Milliseconds are dropped, and Equals compares full ticks, so a timestamp with
            // milliseconds will not equal its read-back.
            var payload = PlaceId.Combine(MeasurementId)
                                 .Combine(RvInt16.Serialize((short)Timestamp.Year))
                                 .Combine(new[] { (byte)Timestamp.Month, (byte)Timestamp.Day, (byte)Timestamp.Hour, (byte)Timestamp.Minute, (byte)Timestamp.Second })
                                 .Combine(RvString.Serialize(HeatNumber));
            // checked throws if the heat number pushes the payload past 255 bytes; the fixed part
            // already uses 9.
            return ((byte)CommandId).Combine(checked((byte)payload.Length)).Combine(payload);
        }

        public bool Equals(StartMeasurementCommand other)
        {
            // string.Equals treats two null heat numbers as equal.
            return !(other is null) && PlaceId == other.PlaceId && MeasurementId == other.MeasurementId &&
                   Timestamp == other.Timestamp && string.Equals(HeatNumber, other.HeatNumber);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StartMeasurementCommand);
        }

        public override int GetHashCode()
        {
            return (PlaceId * 397) ^ MeasurementId;
        }
    }
}
