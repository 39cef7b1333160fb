/*
 * Wraps a HeaderV2 message in a UDP, TCP or serial envelope, passing each a function that turns a
 * message into compact JSON with the shared settings from SerializerOptions.
 */
using Cynerix.IoT.CloudMessages.Generation;
using Newtonsoft.Json;

namespace Cynerix.IoT.CloudMessages.NewtonsoftSerialization
{
    public static class CloudMessageBuilder
    {
        public static UdpMessageEnvelope BuildUdpCommand(HeaderV2 message)
        {
            var jsonConfig = SerializerOptions.Options;
            // The delegate serializes whatever value it receives as m, and when it runs is up to
            // Create.
            return UdpMessageEnvelope.Create(message, m => JsonConvert.SerializeObject(m, jsonConfig));
        }

        public static TcpMessageEnvelope BuildTcpCommand(HeaderV2 message)
        {
            var jsonConfig = SerializerOptions.Options;
            return TcpMessageEnvelope.Create(message, m => JsonConvert.SerializeObject(m, jsonConfig));
        }

        public static SerialMessageEnvelope BuildSerialCommand(HeaderV2 message)
        {
            var jsonConfig = SerializerOptions.Options;
            // Same shape as the UDP and TCP builders.
            return SerialMessageEnvelope.Create(message, m => JsonConvert.SerializeObject(m, jsonConfig));
        }
    }
}
