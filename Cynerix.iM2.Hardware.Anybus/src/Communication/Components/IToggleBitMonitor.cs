/*
 * Contract for stamping a toggle bit on an outgoing frame and checking that an incoming frame
 * echoes it.
 */
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Components
{
    internal interface IToggleBitMonitor
    {
        void SetBit(IOutgoingTelegramFrame telegram);
        bool VerifyBit(IIncomingTelegramFrame telegram);
    }
}
