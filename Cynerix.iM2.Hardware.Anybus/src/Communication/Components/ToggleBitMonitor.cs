using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Components
{
    /// <summary>
    /// Holds one fixed bit: it stamps that bit on outgoing frames and checks that a reply echoes
    /// it.
    /// </summary>
    internal class ToggleBitMonitor : IToggleBitMonitor
    {
        private readonly Bit _toggleBit;

        public ToggleBitMonitor(Bit toggleBit)
        {
            _toggleBit = toggleBit;
        }


        public void SetBit(IOutgoingTelegramFrame telegram)
        {
            // Writes the stored bit into the control register of the frame to be sent.
            telegram.ControlHandshakeRegister.SetToggleBit(_toggleBit);
        }

        /// <summary>
        /// This method is used to verify if the ToggleBit is matching in the response
        /// </summary>
        /// <param name="telegram"></param>
        /// <returns>Returns TRUE if the ToggleBit is matching with the send ToggleBit</returns>
        public bool VerifyBit(IIncomingTelegramFrame telegram)
        {
            var receivedBit = telegram.StatusHandshakeRegister.ToggleBit;
            if (receivedBit == _toggleBit) return true;

            // A mismatch is logged as a warning here; how to recover is left to the caller.
            AnybusLogger.Warning("ToggleBit failure!");

            return false;
        }
    }
}
