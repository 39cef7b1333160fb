/*
 * Contract for a source of alternating toggle-bit values, one per Flip call.
 */
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Components
{
    internal interface IBitFlipper
    {
        Bit Flip();
    }
}
