/*
 * Encodes a ushort as 2 big-endian bytes, e.g. 258 becomes 01 02; ConverterProvider also uses it
 * as the binary length header of DynamicStringConverter.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    internal sealed class UShortConverter : ValueTypeConverterBase<ushort>
    {
        public override int Length => 2;

        public override byte[] GetBytes(ushort value)
        {
            return GetBytes(value, BitConverter.GetBytes);
        }

        public override ushort GetValue(byte[] bytes)
        {
            return GetValue(bytes, 0, BitConverter.ToUInt16);
        }
    }
}
