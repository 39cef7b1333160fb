/*
 * Computes a block check character by XOR-ing all input bytes together; an empty array yields zero
 * and a null array throws.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.DataHandling
{
    public class Bcc : IBcc
    {
        public byte Calculate(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data), "Data parameter cannot be null for BCC calculation.");
            }
            int size = data.Length;
            byte bcc = 0x0;
            for (int i = 0; i < size; i++)
            {
                // Example: {0x01, 0x03} gives 0x01 ^ 0x03 = 0x02.
                bcc ^= data[i];
            }
            return bcc;
        }
    }
}
