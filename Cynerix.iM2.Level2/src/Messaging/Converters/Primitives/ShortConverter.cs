/*
 * Encodes a short as 2 big-endian bytes, e.g. -2 becomes FF FE; decoding uses the first 2 bytes
 * and ignores the rest.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    internal sealed class ShortConverter : ValueTypeConverterBase<short>
    {
        public override int Length => 2;

        public override byte[] GetBytes(short value)
        {
            return GetBytes(value, BitConverter.GetBytes);
        }

        public override short GetValue(byte[] bytes)
        {
            return GetValue(bytes, 0, BitConverter.ToInt16);
        }
    }
}
