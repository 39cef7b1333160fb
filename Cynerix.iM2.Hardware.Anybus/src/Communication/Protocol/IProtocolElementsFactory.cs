/*
 * Factory for the protocol pieces the states use: transactions for one or several outgoing frames,
 * a heartbeat command, a module request seeded with its first incoming frame, a host reply for a
 * response message, a host command for an object message, and a disposable guard for communication
 * timeouts.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    internal interface IProtocolElementsFactory
    {
        ITransaction CreateTransaction(IOutgoingTelegramFrame frameToSend);
        ITransaction[] CreateTransactions(IOutgoingTelegramFrame[] framesToSend);
        IHeartBeartCommand CreateHeartBeatCommand();
        IModuleRequest CreateModuleRequest(IIncomingTelegramFrame firstRequestFrame);
        IHostReply CreateHostReply(IObjectMessage responseMessage);
        IHostCommand CreateHostCommand(IObjectMessage objectMessage);
        IDisposable CreateCommunicationTimeoutGuard();
    }
}
