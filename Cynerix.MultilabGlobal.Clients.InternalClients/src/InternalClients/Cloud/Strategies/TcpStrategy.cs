/*
 * Sends cloud messages over TCP, opening a new connection for every Send call and keeping a
 * bounded backlog of batches that could not be delivered. Each call converts its messages to TCP
 * envelopes and connects with a one-second limit. It then replays queued batches oldest first
 * before sending the new one. The first failure puts the new batch at the back of the queue and
 * ends the call. System-health batches are never queued, and the backlog keeps at most 20 entries
 * by dropping the oldest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Threading;
using Cynerix.IoT.CloudMessages;
using Cynerix.IoT.CloudMessages.Generation;
using Cynerix.IoT.CloudMessages.NewtonsoftSerialization;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Cloud.Strategies
{
    class TcpStrategy : IStrategy, IDisposable
    {
        /// <summary>
        /// Backlog bound: with 20 entries queued, adding one more drops the oldest, so the count
        /// stays at 20.
        /// </summary>
        private const int MaxItems = 20;
        /// <summary>
        /// A plain Queue with no locking, touched only by Send and Dispose, so these calls are
        /// expected not to overlap.
        /// </summary>
        private readonly Queue<QueueEntry> _queue;
        private readonly IPEndPoint _endPoint;

        public TcpStrategy(IPEndPoint endPoint)
        {
            _endPoint = endPoint;
            _queue = new Queue<QueueEntry>();
        }

        public async Task Send(HeaderV2[] messages, MessageType messageType, string loggingKey, CancellationToken cancellationToken)
        {
            // Conversion happens before connecting, so a failed connection can still queue the
            // ready envelopes.
            var envelopes = messages
                .Select(CloudMessageBuilder.BuildTcpCommand)
                .ToArray();

            var newQueueEntry = new QueueEntry(messageType, envelopes, loggingKey);

            using var tcpClient = new TcpClient();
            using var cloudMessageLogger = new CloudMessageLogger();
            try
            {
                // The one-second token only stops the wait: WaitAsync throws, the catch queues the
                // batch, and the using disposes the client. The caller's cancellationToken does
                // not apply to the connect.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(1));
                await tcpClient.ConnectAsync(_endPoint.Address, _endPoint.Port).WaitAsync(cts.Token);
            }
            catch (Exception ex)
            {
                AddToQueue(newQueueEntry);
                MlgLogger.Instance.WriteLogEntryAssync($"Unable to connect to TCP endpoint {_endPoint} (#{_queue.Count} items in queue) - {ex.Message}",
                    CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudCommunication);
                return;
            }

            // The backlog is drained over the same connection before the new batch, so older
            // queued batches go out before newer ones.
            while (_queue.Any())
            {
                // Peek, with Dequeue only after success, keeps a failed entry at the head for the
                // next call.
                var queuedQueueEntry = _queue.Peek();
                if (await TrySendMessage(tcpClient, cloudMessageLogger, queuedQueueEntry, cancellationToken))
                {
                    _queue.Dequeue();
                }
                else
                {
                    // After a failure, the new batch is queued behind the remaining backlog and is
                    // not tried on this connection.
                    AddToQueue(newQueueEntry);
                    return;
                }
            }

            if (!await TrySendMessage(tcpClient, cloudMessageLogger, newQueueEntry, cancellationToken))
            {
                AddToQueue(newQueueEntry);
            }
        }

        /// <summary>
        /// Returns false instead of throwing on any failure. True means only that the stream write
        /// completed.
        /// </summary>
        private static async Task<bool> TrySendMessage(TcpClient tcpClient, CloudMessageLogger cloudMessageLogger, QueueEntry queueEntry, CancellationToken cancellationToken)
        {
            try
            {
                MlgLogger.Instance.WriteLogEntryAssync($"Sending message to cloud - {queueEntry.MessageType} ({queueEntry.LoggingKey})",
                    CategorySource.ExternalClient, TraceEventType.Verbose, PriorityFilter.CloudCommunication);
                // All envelopes of one batch are concatenated and written in one call. For
                // example, envelopes with 100 and 40 command bytes give one 140-byte write.
                var buffer = queueEntry.Envelopes.SelectMany(e => e.Command)
                    .ToArray();
                await tcpClient.GetStream().WriteAsync(buffer, 0, buffer.Length, cancellationToken);
                cloudMessageLogger.LogMessages(queueEntry.Envelopes);
                MlgLogger.Instance.WriteLogEntryAssync($"Successfully sent to cloud - {queueEntry.MessageType} ({queueEntry.LoggingKey})",
                    CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudCommunication);
            }
            catch (Exception)
            {
                MlgLogger.Instance.WriteLogEntryAssync($"Error while sending message to cloud - {queueEntry.MessageType} ({queueEntry.LoggingKey})",
                    CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudCommunication);
                return false;
            }

            return true;
        }

        private void AddToQueue(QueueEntry queueEntry)
        {
            if (queueEntry.MessageType == MessageType.SystemHealth)
            {
                return;
            }
            if (_queue.Count >= MaxItems)
            {
                MlgLogger.Instance.WriteLogEntryAssync($"Max items in queue ({MaxItems}) reached. Removing item from queue",
                    CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudCommunication);
                _queue.Dequeue();
            }
            _queue.Enqueue(queueEntry);
        }

        /// <summary>
        /// Clearing drops every unsent batch. Configure builds a new strategy on each settings
        /// change, which starts with an empty queue.
        /// </summary>
        public void Dispose()
        {
            _queue.Clear();
        }

        /// <summary>
        /// One batch of envelopes, with the message type and key used in log lines.
        /// </summary>
        private class QueueEntry
        {
            public MessageType MessageType { get; }
            public string LoggingKey { get; }
            public TcpMessageEnvelope[] Envelopes { get; }

            public QueueEntry(MessageType messageType, TcpMessageEnvelope[] envelopes, string loggingKey)
            {
                MessageType = messageType;
                LoggingKey = loggingKey;
                Envelopes = envelopes;
            }
        }
    }
}
