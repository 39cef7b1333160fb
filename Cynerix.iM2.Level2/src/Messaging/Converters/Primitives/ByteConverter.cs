/*
 * Encodes a byte as itself; with a single byte there is no order to reverse.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    internal sealed class ByteConverter : ValueTypeConverterBase<byte>
    {
        public override int Length => 1;

        public override byte[] GetBytes(byte value)
        {
            return new[] { value };
        }

        public override byte GetValue(byte[] bytes)
        {
            // GetData throws on null or empty input and ignores any bytes past the first.
            return GetData(bytes)[0];
        }
    }
}
