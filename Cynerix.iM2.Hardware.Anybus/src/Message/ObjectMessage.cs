using System;
using Cynerix.iM2.Hardware.Anybus.ObjectModel;

namespace Cynerix.iM2.Hardware.Anybus.Message
{
    /// <summary>
    /// An object message in the 8-byte header layout of the serial interface: source id,
    /// destination object, instance (little-endian), command byte (bit 7 error, bit 6 command,
    /// bits 0-5 code), data size, command extension 0 and 1; then the data bytes.
    /// </summary>
    internal class ObjectMessage : IObjectMessage
    {
        private const int HeaderSize = 8;

        public ObjectMessage(ObjectCommand command, ObjectMessageType messageType, bool error, byte[] data)
        {
            Command = command;
            MessageType = messageType;
            Error = error;
            MessageData = data ?? new byte[0];
        }

        /// <summary>
        /// Parses a reassembled message; the bytes after DataSize (fragment padding) are ignored.
        /// </summary>
        public ObjectMessage(byte[] raw)
        {
            SourceId = raw[0];
            var cmd = raw[4];
            Command = new ObjectCommand((ObjectId)raw[1], BitConverter.ToUInt16(raw, 2), (byte)(cmd & 0x3F),
                (ushort)(raw[6] | raw[7] << 8));
            Error = (cmd & 0x80) != 0;
            MessageType = (cmd & 0x40) != 0 ? ObjectMessageType.Command : ObjectMessageType.Response;
            MessageData = new byte[raw[5]];
            Buffer.BlockCopy(raw, HeaderSize, MessageData, 0, MessageData.Length);
        }

        public byte SourceId { get; set; }

        public ObjectCommand Command { get; }

        public ObjectMessageType MessageType { get; }

        public bool Error { get; }

        public byte[] MessageData { get; }

        public byte[] ToBytes()
        {
            var bytes = new byte[HeaderSize + MessageData.Length];
            bytes[0] = SourceId;
            bytes[1] = (byte)Command.ObjectId;
            bytes[2] = (byte)Command.InstanceId;
            bytes[3] = (byte)(Command.InstanceId >> 8);
            bytes[4] = (byte)((Error ? 0x80 : 0) | (MessageType == ObjectMessageType.Command ? 0x40 : 0) | (Command.CommandCode & 0x3F));
            bytes[5] = (byte)MessageData.Length;
            bytes[6] = (byte)Command.CommandExtension;
            bytes[7] = (byte)(Command.CommandExtension >> 8);
            Buffer.BlockCopy(MessageData, 0, bytes, HeaderSize, MessageData.Length);
            return bytes;
        }

        public override string ToString()
        {
            return $"{MessageType}{(Error ? " (error)" : string.Empty)} #{SourceId}:{Command} data {BitConverter.ToString(MessageData)}";
        }
    }
}
