/*
 * Contract for the disposable serial link: start the port, set the polling rate from a frequency,
 * attach or detach the single frame receiver, and send frames.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Components
{
    internal interface ISerialPortController : IDisposable
    {
        void Start();
        void SetFrequency(byte communicationFrequency);
        void AttachListener(ISerialDataListener listener);
        void DetachListener();
        void Send(IOutgoingTelegramFrame telegram);
    }
}
