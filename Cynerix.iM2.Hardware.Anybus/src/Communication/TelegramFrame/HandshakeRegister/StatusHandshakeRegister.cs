using System;
using System.Collections;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister
{
    /// <summary>
    /// Represents a Handshake Register Field corresponding to the status byte.
    /// </summary>
    internal sealed class StatusHandshakeRegister : AbstractHandshakeRegister, IStatusHandshakeRegister
    {
        #region IStatusHandshakeRegister implementation

        /// <summary>
        /// Gets the value indicating whether the <see cref="Anybus.AnybusModule"/> errors are supervised.
        /// </summary>
        public bool Supervised { get; }

        /// <summary>
        /// Gets the value corresponding to the state of the <see cref="Anybus.AnybusModule"/>.
        /// </summary>
        public AnybusState AnybusCurrentState { get; }

        #endregion IStatusHandshakeRegister implementation

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="StatusHandshakeRegister"/> class.
        /// </summary>
        /// <param name="statusRegisterField">The value representing the status register field.</param>
        public StatusHandshakeRegister(byte statusRegisterField)
        {
            // The byte is read with bit 0 as the least significant bit, the same order that ToByte
            // writes back, so a round trip keeps every bit.
            var bitArray = new BitArray(new []{statusRegisterField});

            ToggleBit = bitArray[7] ? Bit.One : Bit.Zero;
            TelegramContainsMessageData = bitArray[6];
            ReadyToReceiveNewCommand = bitArray[5];
            AuxiliaryBit = bitArray[4] ? Bit.One : Bit.Zero;
            // Bit 3 is used only in the status byte; the control byte leaves it zero.
            Supervised = bitArray[3];
            AnybusCurrentState = GetAnybusState(statusRegisterField);
        }

        /// <summary>
        /// Converts this Handshake Register Field data to a byte.
        /// </summary>
        /// <returns>
        /// A new byte.
        /// </returns>
        public override byte ToByte()
        {
            // The base fills bits 7 to 4, and this override adds the supervision bit and the three
            // state bits, so ToByte(new StatusHandshakeRegister(b)) returns b.
            var currentState = ConvertToBitArray();
            var state = (byte)AnybusCurrentState;

            currentState[3] = Supervised;
            // The state is written back into bits 2, 1 and 0; for example state 5 sets bits 2 and
            // 0.
            currentState[2] = (state & 4) == 4;
            currentState[1] = (state & 2) == 2;
            currentState[0] = (state & 1) == 1;

            var bytes = new byte[1];
            currentState.CopyTo(bytes, 0);
            return bytes[0];
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}Supervised={1};AnybusCurrentState={2};", base.ToString(), Supervised, AnybusCurrentState);
        }

        /// <summary>
        /// Gets the value representing the module state regarding the remainders of the byte.
        /// </summary>
        /// <param name="statusRegisterField">The value representing the status register field.</param>
        /// <returns>
        /// The <see cref="AnybusState"/> value.
        /// </returns>
        private AnybusState GetAnybusState(byte statusRegisterField)
        {
            // The low three bits hold the state, so the state always falls in 0 to 7; for example
            // 0xB5 gives 5.
            return (AnybusState)(byte)(7 & statusRegisterField);
        }

        #endregion Construction
    }
}
