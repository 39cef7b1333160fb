/*
 * Builds the UDP form of a message. Create serializes the header to UTF-8 JSON and gzip-compresses
 * it, and Command hands back those compressed bytes with no start marker or length prefix.
 */
using System;
using System.Text;

namespace Cynerix.IoT.CloudMessages.Generation
{
    public class UdpMessageEnvelope : MessageEnvelope
    {
        private readonly byte[] _compressedPayload;

        private UdpMessageEnvelope(HeaderV2 message, string serializedJson, byte[] compressedPayload) : base(message, serializedJson)
        {
            _compressedPayload = compressedPayload;
        }

        public static UdpMessageEnvelope Create(HeaderV2 message, Func<HeaderV2, string> serialize)
        {
            var json = serialize.Invoke(message);
            var compressedPayload = CompressionHelper.Compress(Encoding.UTF8.GetBytes(json));
            return new UdpMessageEnvelope(message, json, compressedPayload);
        }

        /// <summary>
        /// Returns the stored array itself, so every read yields the same instance.
        /// </summary>
        public override byte[] Command => _compressedPayload;
    }
}
