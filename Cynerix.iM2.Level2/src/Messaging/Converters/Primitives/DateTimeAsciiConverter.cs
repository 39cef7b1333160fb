/*
 * Writes a DateTime as fixed-width text in the given format, padded with spaces, and parses it
 * back with the same format. The field width equals the length of the format, 16 for
 * DefaultDateTimeFormat.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;
using System.Globalization;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    /// <summary>
    /// Converts a DateTime value into a printable ASCII representation.
    /// </summary>
    internal sealed class DateTimeAsciiConverter : FormatConverterBase<DateTime>
    {
        public const string DefaultDateFormat = "yyyyMMdd";
        public const string DefaultTimeFormat = "HH:mm:ss";
        public const string DefaultDateTimeFormat = "yyyyMMddHH:mm:ss";

        public DateTimeAsciiConverter(string format) : base(format, CultureInfo.InvariantCulture)
        {
        }

        public DateTimeAsciiConverter(string format, IFormatProvider formatProvider) : base(format, formatProvider)
        {
        }

        public override byte[] GetBytes(DateTime value)
        {
            // Example: 24 May 2013 12:34:27 with the default format gives "2013052412:34:27",
            // exactly 16 characters.
            var valueAsString = value.ToString(Format, FormatProvider);
            return StringConverter.GetBytes(valueAsString);
        }

        public override DateTime GetValue(byte[] bytes)
        {
            // Trailing padding is trimmed before ParseExact, which throws FormatException on any
            // mismatch. NoCurrentDateDefault makes a time-only format yield 1 January of year 1
            // rather than today's date.
            return DateTime.ParseExact(StringConverter.GetValue(bytes), Format, FormatProvider, DateTimeStyles.NoCurrentDateDefault);
        }
    }
}
