/*
 * Splits CRC-checked frame content into its parts. Byte 0 becomes the status handshake register,
 * the next 16 bytes the message, and everything after them the process data, so 25 content bytes
 * yield 8 bytes of process data.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame
{
    internal sealed class IncomingTelegramFrame : AbstractTelegramFrame, IIncomingTelegramFrame
    {
        public IStatusHandshakeRegister StatusHandshakeRegister
        {
            get { return HandshakeRegister as StatusHandshakeRegister; }
        }

        public IncomingTelegramFrame(byte[] data, ushort crc)
        {
            var message = new byte[MessageSubfieldSize];
            Buffer.BlockCopy(data, 1, message, 0, MessageSubfieldSize);

            // Needs at least 17 content bytes, which FrameFactory.TryCreate ensures before
            // constructing.
            var processData = new byte[data.Length - 1 - MessageSubfieldSize];
            Buffer.BlockCopy(data, 1 + MessageSubfieldSize, processData, 0, processData.Length);

            Initialize(new StatusHandshakeRegister(data[0]), message, processData, crc);
        }
    }
}
