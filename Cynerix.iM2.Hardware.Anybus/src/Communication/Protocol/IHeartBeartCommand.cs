using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    /// <summary>
    /// The HeartBeatCommand is an emty request used to let the module transmit its knw data
    /// </summary>
    internal interface IHeartBeartCommand : IDisposable
    {
        /// <summary>
        /// Set when the reply to the empty request shows the module has data to send.
        /// </summary>
        bool ModuleIsRequestingData { get; }

        IIncomingTelegramFrame LastReceivedFrame { get; }

        /// <summary>
        /// Sends an empty frame and keeps the reply in LastReceivedFrame.
        /// </summary>
        void Execute();
    }
}
