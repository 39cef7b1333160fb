/*
 * Encodes an int as 4 big-endian two's-complement bytes, e.g. 1 becomes 00 00 00 01 and -1 becomes
 * FF FF FF FF; decoding throws if fewer than 4 bytes are given.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    /// <summary>
    /// Build byte array from an integer value
    /// </summary>
    internal sealed class IntegerConverter : ValueTypeConverterBase<int>
    {
        public override int Length => 4;

        public override byte[] GetBytes(int value)
        {
            return GetBytes(value, BitConverter.GetBytes);
        }

        public override int GetValue(byte[] bytes)
        {
            return GetValue(bytes, 0, BitConverter.ToInt32);
        }
    }
}
