/*
 * Encodes a float as its 4 IEEE 754 bytes, most significant first, through the shared big-endian
 * helpers, e.g. 1.0f becomes 3F 80 00 00; decoding reads only the first 4 bytes.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    /// <summary>
    /// Converts a float value into an array of bytes.
    /// </summary>
    internal sealed class FloatConverter : ValueTypeConverterBase<float>
    {
        public override int Length => 4;

        public override byte[] GetBytes(float value)
        {
            return GetBytes(value, BitConverter.GetBytes);
        }

        public override float GetValue(byte[] bytes)
        {
            return GetValue(bytes, 0, BitConverter.ToSingle);
        }
    }
}
