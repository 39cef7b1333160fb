/*
 * Builds the serial-line form of a message. Create serializes the header to JSON and
 * gzip-compresses it once, and Command wraps the Base64 of those bytes between '~' and '^'.
 */
using System;
using System.Text;

namespace Cynerix.IoT.CloudMessages.Generation
{
    public class SerialMessageEnvelope : MessageEnvelope
    {
        private const char CommandStart = '~';
        private const char CommandStop = '^';

        private readonly byte[] _compressedPayload;

        private SerialMessageEnvelope(HeaderV2 message, string serializedJson, byte[] compressedPayload) : base(message, serializedJson)
        {
            _compressedPayload = compressedPayload;
        }

        public static SerialMessageEnvelope Create(HeaderV2 message, Func<HeaderV2, string> serialize)
        {
            var json = serialize.Invoke(message);
            // UTF-8 encoding, the same as the TCP and UDP frames.
            var compressedPayload = CompressionHelper.Compress(Encoding.UTF8.GetBytes(json));
            return new SerialMessageEnvelope(message, json, compressedPayload);
        }

        public override byte[] Command
        {
            get
            {
                var payloadBase64 = Convert.ToBase64String(_compressedPayload);
                // Base64 uses only letters, digits, '+', '/' and '=', so neither marker can appear
                // inside the payload; 3 compressed bytes become 4 characters, giving a 6-byte
                // command.
                var cmd = $"{CommandStart}{payloadBase64}{CommandStop}";
                return Encoding.ASCII.GetBytes(cmd);
            }
        }
    }
}
