using System;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Protocols
{
    /// <summary>
    /// Use the methods in this class to generate and verify correct STX/ETX telegrams.
    /// </summary>
    public static class StxEtxProtocol
    {
        /// <summary>
        /// Start-of-text byte; it always opens a telegram, and Validate rejects any telegram whose
        /// first byte differs.
        /// </summary>
        internal const byte STX = 0x02;

        internal const byte ETX = 0x03;


        /// <summary>
        /// Where the checksum sits relative to ETX. The same choice must be passed to both
        /// CreateStxEtxMessage and Validate, or validation fails.
        /// </summary>
        public enum BccPosition
        {
            BeforeEtxChar,

            AfterEtxChar
        }

        /// <summary>
        /// Append the STX, ETX, and BCC character to the message.
        /// </summary>
        public static byte[] CreateStxEtxMessage(byte[] text, BccPosition bccPosition)
        {
            // 2 are for the start and end and the last one is for BCC
            int resultByteApoints = text.Length + 3;

            byte[] result = new byte[resultByteApoints];

            result[0] = STX;

            Array.Copy(text, 0, result, 1, text.Length);

            // The checksum covers only the text, never STX or ETX.
            var bcc = CalculateBcc(text);

            result[resultByteApoints - 2] = bccPosition == BccPosition.BeforeEtxChar ? bcc : ETX;

            result[resultByteApoints - 1] = bccPosition == BccPosition.BeforeEtxChar ? ETX : bcc;

            return result;
        }

        /// <summary>
        /// XOR of all bytes. An empty message gives 0, and the order of bytes does not change the
        /// result.
        /// </summary>
        internal static byte CalculateBcc(byte[] message)
        {
            byte sum = 0;

            foreach (byte b in message)
            {
                sum = (byte)(sum ^ b);
            }

            return sum;
        }

        /// <summary>
        /// Validates the STX/ETX telegram. Throws a ProtocolValidationException if the telegram is wrong regarding the STX/ETX protocol.
        /// </summary>
        public static void Validate(byte[] stxEtxTelegram, BccPosition bccPosition)
        {
            var maxIndex = stxEtxTelegram.Length;

            if (stxEtxTelegram[0] != STX)
            {
                throw new ProtocolValidationException("STX control character is not present.");
            }

            if ((bccPosition == BccPosition.BeforeEtxChar && stxEtxTelegram[maxIndex - 1] != ETX) ||
                (bccPosition == BccPosition.AfterEtxChar && stxEtxTelegram[maxIndex - 2] != ETX))
            {
                throw new ProtocolValidationException("ETX control character is not present.");
            }

            var actualBcc = bccPosition == BccPosition.BeforeEtxChar ? stxEtxTelegram[maxIndex - 2] : stxEtxTelegram[maxIndex - 1];

            // Strips STX plus the two trailing bytes (ETX and BCC), so the text length is the
            // telegram length minus 3.
            var message = new byte[maxIndex - 3];

            Array.Copy(stxEtxTelegram, 1, message, 0, message.Length);

            if (CalculateBcc(message) != actualBcc)
            {
                throw new ProtocolValidationException("BCC value is incorrect.");
            }
        }
    }
}
