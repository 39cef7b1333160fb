/*
 * Builds the TCP frame of a message. Create serializes and gzip-compresses the header with command
 * version 1, and Command lays out an 8-byte header followed by the compressed payload, building a
 * new array on every read.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Cynerix.IoT.CloudMessages.Generation
{
    public class TcpMessageEnvelope : MessageEnvelope
    {
        private const byte CommandStartByte = 165;
        private readonly byte[] _compressedPayload;

        private TcpMessageEnvelope(HeaderV2 message, string serializedJson, byte commandVersion, byte[] compressedPayload) : base(message, serializedJson)
        {
            CommandVersion = commandVersion;
            _compressedPayload = compressedPayload;
        }

        public byte CommandVersion { get; }

        public static TcpMessageEnvelope Create(HeaderV2 message, Func<HeaderV2, string> serialize)
        {
            var json = serialize.Invoke(message);
            var compressedPayload = CompressionHelper.Compress(Encoding.UTF8.GetBytes(json));
            return new TcpMessageEnvelope(message, json, 1, compressedPayload);
        }

        public override byte[] Command
        {
            get
            {
                // The header is start byte 165, the version, two zero bytes, then the payload
                // length as four big-endian bytes.
                var retVal = new List<byte> {CommandStartByte, CommandVersion, 0, 0};
                var len = BitConverter.GetBytes((uint) _compressedPayload.Length);

                // BitConverter follows machine byte order, so little-endian hosts reverse it; a
                // 300-byte payload gives 00 00 01 2C and a 308-byte frame.
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(len);

                retVal.AddRange(len);
                retVal.AddRange(_compressedPayload);

                return retVal.ToArray();
            }
        }
    }
}
