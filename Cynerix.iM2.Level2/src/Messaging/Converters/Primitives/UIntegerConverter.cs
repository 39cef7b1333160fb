/*
 * Encodes a uint as 4 big-endian bytes, e.g. 0x01020304 becomes 01 02 03 04; decoding throws if
 * fewer than 4 bytes are given.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    internal sealed class UIntegerConverter : ValueTypeConverterBase<uint>
    {
        public override int Length => 4;

        public override byte[] GetBytes(uint value)
        {
            return GetBytes(value, BitConverter.GetBytes);
        }

        public override uint GetValue(byte[] bytes)
        {
            return GetValue(bytes, 0, BitConverter.ToUInt32);
        }
    }
}
