namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister
{
    /// <summary>
    /// Handshake register (Status) paragraph of valid bits
    /// </summary>
    internal enum AnybusState
    {
        /// <summary>
        /// The three-bit state field of the status register; the value 0b110 has no member.
        /// </summary>
        SETUP = 0b000,
        NW_INIT = 0b001,
        WAIT_PROCESS = 0b010,
        IDLE = 0b011,
        PROCESS_ACTIVE = 0b100,
        ERROR = 0b101,
        EXCEPTION = 0b111,
    }
}
