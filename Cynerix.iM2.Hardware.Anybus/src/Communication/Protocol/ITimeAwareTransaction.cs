/*
 * Callbacks a watchdog makes on the transaction it watches: Timeout for each of the first
 * expiries, and CommunicationLost once the limit is passed.
 */
using System.Threading;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.States;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    internal interface ITimeAwareTransaction
    {
        void Timeout();
        void CommunicationLost();
    }
}
