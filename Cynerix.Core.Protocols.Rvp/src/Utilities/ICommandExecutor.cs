using System;
using Cynerix.Core.Protocols.Rvp.Commands;

namespace Cynerix.Core.Protocols.Rvp.Utilities
{
    internal interface ICommandExecutor
    {
        void Send(IRvpSerializableCommand commandToSend);

        TResponse SendRequest<TResponse>(IRvpSerializableCommand requestCommand) where TResponse : IRvpInputData;

        TResponse SendRequest<TResponse>(IRvpSerializableCommand requestCommand, TimeSpan replyTimeout) where TResponse : IRvpInputData;
    }

    internal interface ICommandExecutorProcessor : ICommandExecutor, IDisposable
    {
        /// <summary>
        /// Hands received data to the executor, which completes a request waiting for it.
        /// </summary>
        void Handle(IRvpInputData data);
    }
}
