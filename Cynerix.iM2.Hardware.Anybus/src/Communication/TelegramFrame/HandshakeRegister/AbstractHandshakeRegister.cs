using System.Collections;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister
{
    /// <summary>
    /// Represents a handshake register.
    /// </summary>
    internal abstract class AbstractHandshakeRegister : IHandshakeRegister
    {
        #region Properties

        /// <summary>
        /// Toggle bit.
        /// </summary>
        public Bit ToggleBit { get; protected set; }

        /// <summary>
        /// Telegram Contains Message Data.
        /// </summary>
        /// <remarks>
        /// - 0 (Bit Value = 0): No datagram
        /// - 1 (Bit Value = 1): Data is contained
        /// </remarks>
        public bool TelegramContainsMessageData { get; protected set; }

        /// <summary>
        /// Confirm Reception of Tx and Parameter Data.
        /// </summary>
        /// <remarks>
        /// - 0 (Bit Value = 0): Confirmation signal (REQ) from client/master
        /// - 1 (Bit Value = 1): No confirmation signal (REQ) from client/master
        /// </remarks>
        public bool ReadyToReceiveNewCommand { get; protected set; }

        /// <summary>
        /// Auxiliary Bit.
        /// </summary>
        /// <remarks>
        /// Depends on the protocol.
        /// </remarks>
        public Bit AuxiliaryBit{ get; protected set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Converts the values of this <see cref="AbstractHandshakeRegister"/> to a <see cref="BitArray"/> object.
        /// </summary>
        protected BitArray ConvertToBitArray()
        {
            // Bit 0 is the least significant bit, so index 7 is the top bit of the byte; bits 0 to
            // 3 stay false here and are filled only by the status register.
            var bitArray = new BitArray(8)  // == byte
            {
                [7] = ToggleBit == Bit.One,
                [6] = TelegramContainsMessageData,
                [5] = ReadyToReceiveNewCommand,
                [4] = AuxiliaryBit == Bit.One
            };

            // Example: toggle One, message data true, the rest false gives bits 7 and 6, which is
            // 0xC0.
            return bitArray;
        }

        /// <summary>
        /// Converts this Handshake Register Field data to a byte.
        /// </summary>
        /// <returns>
        /// A new byte.
        /// </returns>
        public virtual byte ToByte()
        {
            // BitArray.CopyTo packs 8 bits into one byte; the array must hold at least one byte or
            // the copy throws.
            var bytes = new byte[1];
            ConvertToBitArray().CopyTo(bytes, 0);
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
            return string.Format("ToggleBit={0};TelegramContainsMessageData={1};ReadyToReceiveNewCommand={2};AuxiliaryBit={3};",
                ToggleBit, TelegramContainsMessageData, ReadyToReceiveNewCommand, AuxiliaryBit);
        }

        #endregion Methods
    }
}
