using System;

namespace Cynerix.MultilabGlobal.Service.General.Cryptography
{
    /// <summary>
    ///   SampleCrc class
    /// </summary>
    public class SampleCrc
    {
        /// <summary>
        ///   Enables a cyclic redundancy check (CRC) value to be calculated on the specified array of bytes.
        /// </summary>
        /// <param name="buffer">The input to compute the hash code for.</param>
        /// <returns>A computed hash code for the specified buffer parameter.</returns>
        public byte[] ComputeHash(byte[] buffer)
        {
            var melvoroCrc32 = new MelvoroCRC32();
            var model = new CRCModel {Width = 32, Poly = 0x04C11DB7UL, InitValue = 0xFFFFFFFF, ReflectInput = false, ReflectOutput = false, OutputXOR = 0};
            melvoroCrc32.Init(model);
            for (var i = 0; i < buffer.Length; i++)
            {
                // Bytes are fed in reversed order inside each 4-byte group, for example
                // 3,2,1,0,7,6,5,4. If the length is not a multiple of 4, the last group reads past
                // the end and throws IndexOutOfRangeException.
                melvoroCrc32.Next(model, buffer[4*(i/4) + (3 - (i%4))]);
            }

            var crc = melvoroCrc32.CRC(model);

            var result = BitConverter.GetBytes(crc);
            // Only the low 16 bits of the 32-bit CRC are returned, least significant byte first.
            // The CRC is a 64-bit value, so on a big-endian host these bytes are the last two.
            return BitConverter.IsLittleEndian ? new byte[] {result[0], result[1]} : new byte[] {result[7], result[6]};
        }
    }
}
