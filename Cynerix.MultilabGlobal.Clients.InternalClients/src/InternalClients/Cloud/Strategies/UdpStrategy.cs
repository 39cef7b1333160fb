/*
 * Sends cloud messages over UDP, turning each header into a command envelope, logging it, and
 * sending it as one datagram to a fixed endpoint. Each Send call creates and disposes its own
 * client and logger.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.IoT.CloudMessages;
using Cynerix.IoT.CloudMessages.Generation;
using Cynerix.IoT.CloudMessages.NewtonsoftSerialization;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Cloud.Strategies
{
    internal class UdpStrategy : IStrategy
    {
        private readonly IPEndPoint _endPoint;

        public UdpStrategy(IPEndPoint endPoint)
        {
            _endPoint = endPoint;
        }

        public async Task Send(HeaderV2[] messages, MessageType messageType, string loggingKey,
            CancellationToken cancellationToken)
        {
            // Select runs lazily, so each envelope is built only inside the loop, after Connect.
            // An error while building one stops the loop after earlier datagrams have already gone
            // out.
            var messageEnvelopes = messages
                .Select(CloudMessageBuilder.BuildUdpCommand);

            using (var udpClient = new UdpClient())
            using (var logger = new CloudMessageLogger())
            {
                // Connect on a UDP client sets the default remote endpoint without a handshake,
                // which lets SendAsync omit the address.
                udpClient.Connect(_endPoint);

                foreach (var messageEnvelope in messageEnvelopes)
                {
                    logger.LogMessage(messageEnvelope);
                    await udpClient.SendAsync(messageEnvelope.Command, messageEnvelope.Command.Length);
                }
            }
        }
    }
}
