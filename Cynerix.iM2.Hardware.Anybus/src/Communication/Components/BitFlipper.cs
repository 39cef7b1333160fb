/*
 * Alternates a toggle bit on each call, starting from false: the first Flip returns One, the next
 * Zero, and so on.
 */
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Components
{
    internal class BitFlipper : IBitFlipper
    {
        private bool _currentToggleBit;
        public Bit Flip()
        {
            _currentToggleBit = !_currentToggleBit;

            return _currentToggleBit ? Bit.One : Bit.Zero;
        }
    }
}
