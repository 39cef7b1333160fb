using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts
{
    /// <summary>
    /// The host side of the handshake; it is the only side that can set the toggle bit.
    /// </summary>
    internal interface IControlHandshakeRegister : IHandshakeRegister
    {
        /// <summary>
        /// This method will set the toggle bit on the handshake register
        /// </summary>
        /// <param name="bit"></param>
        void SetToggleBit(Bit bit);
    }
}
