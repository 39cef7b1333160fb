/*
 * Extension methods that join bytes and byte arrays into a new array, in argument order, without
 * changing the inputs.
 */
using System;

namespace Cynerix.Core.Protocols.Rvp.Utilities
{
    internal static class ByteArrayUtility
    {
        public static byte[] Combine(this byte[] first, byte[] second)
        {
            var returnArr = new byte[first.Length + second.Length];

            // BlockCopy offsets are byte counts, which equal element indices for byte arrays. For
            // example, a 3-byte first and a 2-byte second give a 5-byte result, with second
            // starting at index 3.
            Buffer.BlockCopy(first, 0, returnArr, 0, first.Length);
            Buffer.BlockCopy(second, 0, returnArr, first.Length, second.Length);

            return returnArr;
        }

        public static byte[] Combine(this byte element, byte[] second)
        {
            // The single element takes index 0, and second is copied in shifted by one position.
            var returnArr = new byte[1 + second.Length];
            returnArr[0] = element;

            Buffer.BlockCopy(second, 0, returnArr, 1, second.Length);

            return returnArr;
        }

        public static byte[] Combine(this byte[] first, byte element)
        {
            var returnArr = new byte[first.Length + 1];

            Buffer.BlockCopy(first, 0, returnArr, 0, first.Length);
            returnArr[first.Length] = element;

            return returnArr;
        }

        public static byte[] Combine(this byte element1, byte element2)
        {
            return new[] { element1, element2 };
        }
    }
}
