/*
 * Represents a frame sent to the module and turns it into wire bytes: the control handshake byte,
 * the 16-byte message, the process data, then the CRC with its high byte first. Process data
 * starts empty and can be set afterwards. The CRC is stored only when CalculateCrc runs, so it
 * must be called after ProcessData is set and before ToBytes.
 */
using System;
using System.Linq;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts;
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame
{
    internal sealed class OutgoingTelegramFrame : AbstractTelegramFrame, IOutgoingTelegramFrame
    {
        public IControlHandshakeRegister ControlHandshakeRegister
        {
            get { return HandshakeRegister as ControlHandshakeRegister; }
        }

        public ICrc16 CrcCheck { get; set; } = new Crc16();

        public OutgoingTelegramFrame(ControlHandshakeRegister handshakeRegister, byte[] message)
        {
            Initialize(handshakeRegister, message, new byte[0], 0);
        }

        public void CalculateCrc()
        {
            // The CRC covers exactly the bytes that ToBytes writes ahead of the CRC itself.
            var data = new byte[1 + MessageSubfieldSize + ProcessData.Length];

            data[0] = ControlHandshakeRegister.ToByte();
            Buffer.BlockCopy(Message, 0, data, 1, MessageSubfieldSize);
            Buffer.BlockCopy(ProcessData, 0, data, 1 + MessageSubfieldSize, ProcessData.Length);

            Crc = CrcCheck.Calculate(data);
        }

        public byte[] ToBytes()
        {
            var processDataLength = ProcessData.Length;

            // GetBytes gives the low byte first on a little-endian host, so the reversal puts
            // 0x1234 on the wire as 0x12 0x34, the order TryCreate reads.
            var crcBytes = BitConverter.GetBytes(Crc).Reverse().ToArray();

            var frameBytes = new byte[1 + MessageSubfieldSize + processDataLength + 2];
            frameBytes[0] = ControlHandshakeRegister.ToByte();
            Buffer.BlockCopy(Message, 0, frameBytes, 1, MessageSubfieldSize);
            Buffer.BlockCopy(ProcessData, 0, frameBytes, 1 + MessageSubfieldSize, processDataLength);
            Buffer.BlockCopy(crcBytes, 0, frameBytes, 1 + MessageSubfieldSize + processDataLength, 2);

            return frameBytes;
        }
    }
}
