using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Base
{
    /// <summary>
    /// Base class for all value type converters, e.g. int, long, double, byte.
    /// Arranges bytes in the big endianess (MSB first, LSB last).
    /// </summary>
    /// <typeparam name="T">The type that the converter is supposed to convert.</typeparam>
    internal abstract class ValueTypeConverterBase<T> : PrimitiveTypeConverterBase<T> where T : struct
    {
        protected byte[] GetBytes(T value, Func<T, byte[]> convertToBytes)
        {
            var result = convertToBytes(value);
            ArrangeByteOrder(result);
            return result;
        }

        protected T GetValue(byte[] bytes, int startIndex, Func<byte[], int, T> convertToValue)
        {
            var data = GetData(bytes);
            ArrangeByteOrder(data);
            return convertToValue(data, startIndex);
        }

        /// <summary>
        /// Reverses the array in place to big-endian on little-endian hosts; this runs on both
        /// write and read so a round trip is unchanged.
        /// </summary>
        private void ArrangeByteOrder(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
        }
    }
}
