/*
 * An object message: its data bytes, a settable source id, its command, whether it is a command or
 * a response, and its full byte form.
 */
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.Communication;
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using System.Collections.Concurrent;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;

namespace Cynerix.iM2.Hardware.Anybus.Message
{
    internal interface IObjectMessage
    {
        byte[] MessageData { get; }
        byte SourceId { get; set; }
        ObjectCommand Command { get; }
        ObjectMessageType MessageType { get; }
        byte[] ToBytes();
    }
}
