using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    /// <summary>
    /// A host reply is an answer to a module command (the reply itself is also a command
    /// </summary>
    internal interface IHostReply : IDisposable
    {
        /// <summary>
        /// Set when the module signals that it has further data to send after this reply.
        /// </summary>
        bool ModuleIsRequestingData { get; }

        IIncomingTelegramFrame LastReceivedFrame { get; }

        void Execute();
    }
}
