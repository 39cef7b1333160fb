/*
 * Contract for sending a batch of cloud message headers of one type.
 */
using System.Threading;
using System.Threading.Tasks;
using Cynerix.IoT.CloudMessages;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Cloud.Strategies
{
    internal interface IStrategy
    {
        Task Send(HeaderV2[] messages, MessageType messageType, string loggingKey,  CancellationToken cancellationToken);
    }
}
