/*
 * A received frame: the shared frame data plus the status handshake register reported by the
 * module.
 */
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts;
using Cynerix.iM2.Hardware.Anybus.DataHandling;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts
{
    internal interface IIncomingTelegramFrame : ITelegramFrame
    {
        IStatusHandshakeRegister StatusHandshakeRegister { get; }
    }
}
