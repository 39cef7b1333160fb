/*
 * Reverses the two bytes in each consecutive pair of a byte sequence. An odd final byte has no
 * partner and is copied unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.iM2.Hardware.Anybus.DataHandling
{
    public class ModbusByteSwapper : IModbusByteSwapper
    {
        public byte[] SwapBytes(IEnumerable<byte> originalData)
        {
            byte[] originalArray = originalData.ToArray();
            List<byte> swappedBytes = new List<byte>();
            for (int i = 0; i < originalArray.Length / 2; i++)
            {
                int secondByteInArrayIndex = i * 2;
                byte firstByte = originalArray[secondByteInArrayIndex];
                byte secondByte = originalArray[secondByteInArrayIndex + 1];

                swappedBytes.Add(secondByte);
                swappedBytes.Add(firstByte);
            }
            // Example: {1, 2, 3} becomes {2, 1, 3}. The loop ran only once, for the single full
            // pair, so the last byte is appended here.
            if (originalArray.Length % 2 == 1)
            {
                swappedBytes.Add(originalArray[originalArray.Length - 1]);
            }
            return swappedBytes.ToArray();
        }
    }
}
