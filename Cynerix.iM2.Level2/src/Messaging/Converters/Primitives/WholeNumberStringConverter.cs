/*
 * Writes a ushort as a fixed number of ASCII digits with leading zeros and parses it back. The
 * format is a run of that many zeros, so the field width equals length.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;
using System.Globalization;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    internal sealed class WholeNumberStringConverter : FormatConverterBase<ushort>
    {
        private readonly ushort _maxValue;

        public WholeNumberStringConverter(int length) : base(new string('0', length), CultureInfo.InvariantCulture)
        {
            // Five digits could reach 99999, beyond the ushort maximum of 65535. This check runs
            // after the base constructor, which already rejects a length of zero.
            if (length > 4)
            {
                throw new ArgumentException("The value of the length parameter should be smaller than 5.");
            }
            // Largest value that fits the width, e.g. 999 for length 3.
            _maxValue = (ushort) (Math.Pow(10, Length) - 1);
        }

        public override byte[] GetBytes(ushort value)
        {
            if (value > _maxValue)
            {
                throw new ArgumentException(string.Format("The value cannot be greater than {0}", _maxValue));
            }
            // Example: 42 at length 3 becomes "042".
            return StringConverter.GetBytes(value.ToString(FormatProvider).PadLeft(Length, '0'));
        }

        public override ushort GetValue(byte[] bytes)
        {
            // Any non-digit text makes ushort.Parse throw FormatException.
            return ushort.Parse(StringConverter.GetValue(bytes), FormatProvider);
        }
    }
}
