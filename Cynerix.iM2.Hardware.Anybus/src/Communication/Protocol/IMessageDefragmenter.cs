/*
 * Contract for rebuilding one object message frame by frame: ProcessFrame returns a flag, and
 * Message exposes the assembled result.
 */
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    internal interface IMessageDefragmenter
    {
        IObjectMessage Message { get; }
        bool ProcessFrame(IIncomingTelegramFrame frame);
    }
}
