/*
 * Two frame factories. One builds outgoing frames, either an empty frame or an array of frames for
 * one object message. The other tries to decode an incoming frame from the serial listener's
 * accumulated receive buffer.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame
{
    internal interface IFrameFactory
    {
        IOutgoingTelegramFrame CreateEmpty();
        IOutgoingTelegramFrame[] Create(IObjectMessage messageToSend);
    }

    internal interface IIncomingTelegramFrameFactory
    {
        bool TryCreate(byte[] receivedData, out IIncomingTelegramFrame frame);
    }
}
