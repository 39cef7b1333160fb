/*
 * A single handshake bit, stored as a byte with the values 0 and 1.
 */
namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister
{
    internal enum Bit : byte
    {
        Zero = 0,
        One = 1,
    }
}
