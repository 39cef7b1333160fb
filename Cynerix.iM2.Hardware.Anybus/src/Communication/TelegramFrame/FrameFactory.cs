/*
 * Builds telegram frames in both directions. Outgoing messages are split into zero-padded 16-byte
 * chunks, each carrying the provider's AcceptCommands flag as it is at creation time. Incoming
 * bytes become a frame only when they are long enough and their trailing CRC matches. The minimum
 * incoming length depends on whether the provider's state machine reports setup complete.
 */
using System;
using System.Linq;
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Utils;
using IObjectMessage = Cynerix.iM2.Hardware.Anybus.Message.IObjectMessage;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame
{
    internal class FrameFactory : IFrameFactory, IIncomingTelegramFrameFactory
    {
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;
        internal ICrc16 CrcCheck { private get; set; } = new Crc16();

        public Contracts.IOutgoingTelegramFrame CreateEmpty()
        {
            // The control register's first argument is false here and true for frames from Create;
            // the message subfield is 16 zero bytes.
            return new OutgoingTelegramFrame(new HandshakeRegister.ControlHandshakeRegister(false, Provider.CommunicationManager.AcceptCommands), new byte[AbstractTelegramFrame.MessageSubfieldSize]);
        }

        public Contracts.IOutgoingTelegramFrame[] Create(IObjectMessage messageToSend)
        {
            int messageFrameSize = AbstractTelegramFrame.MessageSubfieldSize;

            var messageBytes = messageToSend.ToBytes();

            // Data shall be aligned to MessageFrameSize
            var fillerSize = (messageFrameSize - messageBytes.Length % messageFrameSize) % messageFrameSize;

            var frameData = messageBytes.Concat(new byte[fillerSize]).ToArray();

            // An empty message yields an empty array rather than one empty frame.
            var frames = new Contracts.IOutgoingTelegramFrame[frameData.Length / messageFrameSize];

            for (var index = 0; index < frames.Length; index++)
            {
                var messageFrame = new byte[messageFrameSize];
                Buffer.BlockCopy(frameData, index * messageFrameSize, messageFrame, 0, messageFrameSize);
                frames[index] = new OutgoingTelegramFrame(new Communication.TelegramFrame.HandshakeRegister.ControlHandshakeRegister(true, Provider.CommunicationManager.AcceptCommands), messageFrame);
            }
            return frames;
        }

        public bool TryCreate(byte[] receivedData, out Contracts.IIncomingTelegramFrame frame)
        {
            frame = null;

            var receivedDataLength = receivedData.Length;
            // HandshakeRegister (1)
            // Message (16)
            // CRC (2)
            const int minFrameSize = 1 + AbstractTelegramFrame.MessageSubfieldSize + 2;
            // Before setup completes no process data is expected, so the minimum is 19 bytes;
            // afterwards it grows by the driver's input field length. Longer data is accepted, and
            // the extra bytes become process data.
            var maxInputFieldSize = Provider.StateMachine.SetupComplete ? Provider.Driver.InputFields.Length : 0;

            // Process Data ( 0 - maxInputFieldSize )
            var expectedFramesize = minFrameSize + maxInputFieldSize;

            if (receivedDataLength < expectedFramesize)
            {
                return false;
            }

            // The last two bytes are the CRC with the high byte first: trailing bytes 0x12 0x34
            // give 0x1234 on a little-endian host.
            var crc = BitConverter.ToUInt16(new[] { receivedData[receivedDataLength - 1], receivedData[receivedDataLength - 2] }, 0);
            var content = receivedData.Take(receivedDataLength - 2).ToArray();

            if (crc != CrcCheck.Calculate(content))
            {
                AnybusLogger.Trace("CRC failure");
                AnybusLogger.Trace("data: {0}", BitConverter.ToString(receivedData));

                AnybusAnalytics.CrcError();
                return false;
            }

            frame = new IncomingTelegramFrame(content, crc);
            return true;
        }
    }
}
