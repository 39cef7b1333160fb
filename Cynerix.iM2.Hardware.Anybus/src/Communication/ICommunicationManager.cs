/*
 * Two layers of the communication manager contract. ICommunicationManager is what callers use to
 * send object messages, fetch typed responses, gate incoming commands and set the link speed.
 * IOperatableCommunicationManager adds what the protocol states need: the frame and protocol
 * element factories, a concurrent queue of pending host commands, switching state by type,
 * processing a valid incoming frame, starting communication and getting a unique message id byte.
 */
using System;
using System.Collections.Concurrent;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using Cynerix.iM2.Hardware.Anybus.Communication.States;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Structural;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication
{
    internal interface ICommunicationManager : IDisposable
    {
        void SendCommand(IObjectMessage message, Action customAction = null);
        T GetResponse<T>(ObjectMessageDataParserWrapper<T> message, Action customAction = null);
        bool AcceptCommands { get; set; }
        void SetCommunicationSpeed(byte communicationFrequency);
    }

    internal interface IOperatableCommunicationManager : ICommunicationManager
    {
        IFrameFactory FrameFactory { get; }
        IProtocolElementsFactory ProtocolElementsFactory { get; }
        ConcurrentQueue<IHostCommand> Commands { get; }
        void ChangeState<T>(object customData = null) where T : ICommunicationState;
        void ProcessValidFrame(IIncomingTelegramFrame frame);
        void StartCommunication();
        byte GetUniqueMessageId();
    }
}
