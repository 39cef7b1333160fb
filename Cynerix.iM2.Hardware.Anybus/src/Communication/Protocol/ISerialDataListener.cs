/*
 * Contract for a receiver of decoded incoming frames, identified by a Guid code.
 */
using System;
using System.Collections.Concurrent;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    internal interface ISerialDataListener
    {
        void Receive(IIncomingTelegramFrame frame);
        Guid Code { get; }
    }
}
