/*
 * Contract for a host-initiated command that is run with Execute and reports its result bytes
 * through the Complete event; it is disposable.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    internal interface IHostCommand : IDisposable
    {
        void Execute();

        event Action<byte[]> Complete;
    }
}
