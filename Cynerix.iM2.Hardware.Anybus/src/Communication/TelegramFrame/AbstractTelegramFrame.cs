/*
 * Holds the fields shared by incoming and outgoing telegram frames: a handshake register, a
 * 16-byte message subfield, process data of varying length and a 16-bit CRC. The subclass
 * constructor fills all of them through Initialize.
 */
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame
{
    internal abstract class AbstractTelegramFrame : ITelegramFrame
    {
        public const int MessageSubfieldSize = 16;

        protected AbstractHandshakeRegister HandshakeRegister { get; private set; }

        public byte[] Message { get; private set; }
        public byte[] ProcessData { get; set; }
        public ushort Crc { get; protected set; }

        protected void Initialize(AbstractHandshakeRegister handshakeRegister, byte[] message, byte[] processData, ushort crc)
        {
            HandshakeRegister = handshakeRegister;
            Message = message;
            ProcessData = processData;
            Crc = crc;
        }
    }
}
