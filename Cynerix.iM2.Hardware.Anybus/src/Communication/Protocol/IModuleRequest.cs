/*
 * Contract for handling a request started by the module: Execute runs it and returns the resulting
 * object message; it is disposable.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    internal interface IModuleRequest : IDisposable
    {
        IObjectMessage Execute();
    }
}
