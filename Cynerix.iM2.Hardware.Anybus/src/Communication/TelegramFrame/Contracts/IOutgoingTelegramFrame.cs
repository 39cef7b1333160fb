/*
 * A frame to send: shared frame data, the control handshake register, CRC recalculation and byte
 * serialization. The serial controller calls CalculateCrc just before ToBytes.
 */
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts;
using Cynerix.iM2.Hardware.Anybus.DataHandling;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts
{
    internal interface IOutgoingTelegramFrame : ITelegramFrame
    {
        IControlHandshakeRegister ControlHandshakeRegister { get; }
        void CalculateCrc();
        byte[] ToBytes();
    }
}
