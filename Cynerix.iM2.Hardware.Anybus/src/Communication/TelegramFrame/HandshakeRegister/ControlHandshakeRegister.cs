using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister
{
    /// <summary>
    /// Represents a Handshake Register Field corresponding to the control byte.
    /// </summary>
    internal sealed class ControlHandshakeRegister : AbstractHandshakeRegister, IControlHandshakeRegister
    {
        #region IControlHandshakeRegister implementation

        /// <summary>
        /// Sets the value of the <see cref="Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.AbstractHandshakeRegister.ToggleBit"/> property.
        /// </summary>
        /// <param name="bit">The value of the toggle bit.</param>
        public void SetToggleBit(Bit bit)
        {
            // The toggle bit is the only field that can change after construction; the frame
            // sender sets it per transaction.
            ToggleBit = bit;
        }

        #endregion IControlHandshakeRegister implementation

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="ControlHandshakeRegister"/> class
        /// </summary>
        public ControlHandshakeRegister(bool telegramContainsMessageData, bool acceptCommands)
        {
            // A new control byte always starts with the toggle and auxiliary bits cleared; only
            // the two flags passed in are taken from the caller.
            ToggleBit = Bit.Zero;
            TelegramContainsMessageData = telegramContainsMessageData;
            ReadyToReceiveNewCommand = acceptCommands;
            AuxiliaryBit = Bit.Zero;
        }

        #endregion Construction
    }
}
