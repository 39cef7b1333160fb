/*
 * Sends RVP commands through one consumer queue and pairs each request with its reply. Send queues
 * a plain transmission. SendRequest queues work that records an ActiveTransaction, sends, then
 * blocks until Handle, fed with incoming data, finds a reply of the expected type (and the same
 * place id) and sets the transaction's event. _activeRequest is the state shared between that
 * queued work and Handle's caller. After Dispose, Send only logs and returns.
 */
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Generation.V2;
using Cynerix.Core.Threading;
using System;
using System.Diagnostics;
using System.Threading;

namespace Cynerix.Core.Protocols.Rvp.Utilities
{
    internal class CommandExecutor : ICommandExecutorProcessor
    {
        /// <summary>
        /// Set by Dispose; Send checks it to skip queuing.
        /// </summary>
        private bool _isDisposed;
        private readonly IPhysicalProxy _physical;
        private readonly IRvpLogger _logger;
        private readonly IConsumer _queue;
        /// <summary>
        /// Measures the round trip of the current request for the completion log; each request
        /// reuses it through Restart.
        /// </summary>
        private readonly Stopwatch _timer;
        /// <summary>
        /// The transaction now waiting for a reply, or null between requests. The queued work
        /// writes it and Handle reads it.
        /// </summary>
        private ActiveTransaction _activeRequest;

        public CommandExecutor(IPhysicalProxy physical, IRvpLogger logger)
        {
            _physical = physical;
            _logger = logger;
            _timer = new Stopwatch();
            _queue = new Consumer("RVP Request-Reply command executor consumer");
        }

        /// <inheritdoc />
        public void Send(IRvpSerializableCommand commandToSend)
        {
            if (_isDisposed)
            {
                _logger.LogData(TraceEventType.Verbose, $"Skipped transmission of command because executor is not active. ({commandToSend.RetrievePayloadInformation()}");
                return;
            }

            _queue.Execute(() =>
                           {
                               // The queued work waits for the physical send task, so it ends only
                               // when the send finishes. If the queue's token is cancelled, Wait
                               // throws OperationCanceledException instead.
                               _physical.Send(commandToSend)
                                        .Wait(_queue.CancellationToken);
                           });
        }

        /// <inheritdoc />
        public TResponse SendRequest<TResponse>(IRvpSerializableCommand requestCommand) where TResponse : IRvpInputData
        {
            // The default reply timeout is two seconds.
            return SendRequest<TResponse>(requestCommand, TimeSpan.FromSeconds(2));
        }

        /// <inheritdoc />
        public TResponse SendRequest<TResponse>(IRvpSerializableCommand requestCommand, TimeSpan replyTimeout) where TResponse : IRvpInputData
        {
            var result = _queue.Execute(() =>
                               {
                                   try
                                   {
                                       // The transaction is set before sending, so Handle can
                                       // already match a reply that arrives right after the send.
                                       _activeRequest = new ActiveTransaction
                                           {
                                               RequestCommand = requestCommand, ReplyCommandType = typeof(TResponse)
                                           };

                                       _timer.Restart();

                                       _physical.Send(requestCommand);

                                       // Wait returns false on timeout and throws
                                       // OperationCanceledException if the queue's token is
                                       // cancelled. On true, Reply was already filled by
                                       // DataMatchesExpectedResponse before Handle set the event.
                                       var waitResult = _activeRequest.WaitHandle.Wait(replyTimeout, _queue.CancellationToken);
                                       if (waitResult)
                                       {
                                           _timer.Stop();

                                           _logger.LogData(TraceEventType.Verbose, $"Completed request for {requestCommand.GetType().Name} in {_timer.ElapsedMilliseconds}ms.");
                                           
                                           return _activeRequest.Reply;
                                       }

                                       // On timeout the exception's Data carries the request
                                       // payload information and the full name of the expected
                                       // reply type.
                                       _logger.LogData(TraceEventType.Warning, $"A timeout occurred while waiting for a reply for the {_activeRequest.RequestCommand.GetType().Name}.");
                                       throw new TimeoutException($"A timeout occurred while waiting for a reply for the {_activeRequest.RequestCommand.GetType().Name}.")
                                             {
                                                 Data =
                                                     {
                                                         { "RequestCommand", _activeRequest.RequestCommand.RetrievePayloadInformation() },
                                                         { "ExpectedReplyType", _activeRequest.ReplyCommandType.FullName }
                                                     }
                                             };
                                   }
                                   finally
                                   {
                                       // Runs on success, timeout and cancellation alike. It
                                       // disposes the transaction and clears the field, so Handle
                                       // ignores replies that arrive late.
                                       _activeRequest.Dispose();
                                       _activeRequest = null;
                                   }
                               });

            // The cast holds because DataMatchesExpectedResponse accepts only data whose runtime
            // type is exactly TResponse.
            return (TResponse) result;
        }

        /// <inheritdoc />
        public void Handle(IRvpInputData data)
        {
            // The null checks cover data that arrives while no request is active. Data that does
            // not match leaves the request waiting.
            if (_activeRequest?.DataMatchesExpectedResponse(data) ?? false)
            {
                _activeRequest?.WaitHandle?.Set();
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // Pending queued work is cleared before the consumer is disposed.
            _queue?.Clear();
            _queue?.Dispose();
        }

        /// <summary>
        /// Matching state for one request: the expected reply type, the request (for the place id
        /// check), an event that is set on a match, and the captured reply.
        /// </summary>
        private class ActiveTransaction : IDisposable
        {
            public ActiveTransaction()
            {
                WaitHandle = new ManualResetEventSlim(false);
            }

            public ManualResetEventSlim WaitHandle { get; private set; }
            public IRvpSerializableCommand RequestCommand { get; set; }
            public Type ReplyCommandType { get; set; }

            public IRvpInputData Reply { get; private set; }

            public bool DataMatchesExpectedResponse(IRvpInputData inputData)
            {
                // The type comparison is exact, so a subclass of the expected reply type does not
                // match.
                if (inputData.GetType() == ReplyCommandType)
                {
                    // When the request carries a place id, the reply must carry the same id. For
                    // example, a request for place 3 ignores a reply of the right type for place
                    // 5.
                    if (RequestCommand is IRvpPlaceInputData requestWithPlace)
                    {
                        if (inputData is IRvpPlaceInputData inputDataWithPlace && requestWithPlace.PlaceId == inputDataWithPlace.PlaceId)
                        {
                            Reply = inputData;
                            return true;
                        }
                    }
                    else
                    {
                        Reply = inputData;
                        return true;
                    }
                }

                return false;
            }

            public void Dispose()
            {
                WaitHandle.WaitHandle?.Dispose();
                WaitHandle = null;
            }
        }
    }
}
