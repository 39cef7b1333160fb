namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts
{
    /// <summary>
    /// Fields shared by the control and status registers, with ToByte giving the raw register byte.
    /// </summary>
    internal interface IHandshakeRegister
    {
        /// <summary>
        /// Gets the togglebit flag
        /// </summary>
        Bit ToggleBit { get; }

        /// <summary>
        /// Gets the flag indicating whether the frame contains message data
        /// </summary>
        bool TelegramContainsMessageData { get; }

        /// <summary>
        /// Gets the flag indicating whether the host is allowed to create a new command
        /// </summary>
        bool ReadyToReceiveNewCommand { get; }

        /// <summary>
        /// method to convert the register into a byte
        /// </summary>
        /// <returns></returns>
        byte ToByte();
    }
}
