/*
 * Encodes a string as a length header followed by a fixed-width body padded with spaces. The
 * caller supplies the header converter, either a binary ushort or an ASCII digit field, and Length
 * is the sum of the header and body widths.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;
using System.Linq;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    /// <summary>
    /// Builds byte array from string with a size smaller than 10000 + header.
    /// Header contains two bytes with the size information of the string.
    /// </summary>
    internal sealed class DynamicStringConverter : PrimitiveTypeConverterBase<string>
    {
        private readonly PrimitiveTypeConverterBase<ushort> _headerConverter;
        private readonly StringConverter _bodyConverter;

        public override int Length { get; }

        public DynamicStringConverter(PrimitiveTypeConverterBase<ushort> headerConverter, int stringLength)
        {
            _headerConverter = headerConverter;
            _bodyConverter = new StringConverter(stringLength, StringConverter.FillCharacter.Whitespace);
            Length = headerConverter.Length + _bodyConverter.Length;
        }

        public override byte[] GetBytes(string value)
        {
            // The header always carries the body width, not the length of value: width 20 with a
            // UShortConverter header turns "abc" into 00 14, then "abc" and 17 spaces.
            var header = _headerConverter.GetBytes((ushort)_bodyConverter.Length);
            var body = _bodyConverter.GetBytes(value);
            return header.Concat(body).ToArray();
        }

        public override string GetValue(byte[] bytes)
        {
            if (bytes.Length < Length)
            {
                throw new ArgumentException("The bytes array parameter doesn't contain enough data to extract the dynamic string.");
            }

            // The header bytes are skipped without being read; the body converter takes the next
            // stringLength bytes and trims trailing spaces.
            return _bodyConverter.GetValue(bytes.Skip(_headerConverter.Length).ToArray());
        }
    }
}
