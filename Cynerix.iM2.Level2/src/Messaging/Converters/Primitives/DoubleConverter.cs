/*
 * Encodes a double as its 8 IEEE 754 bytes, most significant first, e.g. 1.0 becomes 3F F0 00 00
 * 00 00 00 00.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    /// <summary>
    /// Converts a double value into an array of bytes.
    /// </summary>
    internal sealed class DoubleConverter : ValueTypeConverterBase<double>
    {
        public override int Length => 8;

        public override byte[] GetBytes(double value)
        {
            return GetBytes(value, BitConverter.GetBytes);
        }

        public override double GetValue(byte[] bytes)
        {
            // Start index 0 is right because GetData has already copied out just the first 8
            // bytes.
            return GetValue(bytes, 0, BitConverter.ToDouble);
        }
    }
}
