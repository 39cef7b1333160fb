using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    /// <summary>
    /// Converts a DateTime value into byte array.
    /// DateTime is a serialized representation of: day, month, year, hour, minute, second.
    /// Every part of the serialized type is represented on one byte (2x nibbles, where a nibble is 4 bits).
    /// Example: A DateTime with the following values:
    /// day - 24, month - 5, year - 2013, hour - 12, minute - 34, second - 27
    /// will be serialized as follows:
    /// {0x18, 0x05, 0x14, 0x0d, 0x0c, 0x22, 0x1b}
    /// </summary>
    internal sealed class DateTimeConverter : PrimitiveTypeConverterBase<DateTime>
    {
        /// <summary>
        /// Seven bytes: day, month, century, year within the century, hour, minute, second.
        /// </summary>
        public override int Length => 7;

        public override byte[] GetBytes(DateTime value)
        {
            var day = (byte)value.Day;
            var month = (byte)value.Month;
            // Splits the year across two bytes, since a single byte cannot hold it; 2013 becomes
            // 20 and 13 (0x14, 0x0d).
            var year = (byte)(value.Year / 100);
            var year2 = (byte)(value.Year % 100);
            var hour = (byte)value.Hour;
            var min = (byte)value.Minute;
            var sec = (byte)value.Second;
            return new[] { day, month, year, year2, hour, min, sec };
        }

        /// <summary>
        /// Only bytes 0 to 6 are read. Fewer than 7 bytes throw IndexOutOfRangeException, and
        /// out-of-range fields make the DateTime constructor throw.
        /// </summary>
        public override DateTime GetValue(byte[] bytes)
        {
            // Milliseconds and DateTimeKind are not carried, so a round trip drops them.
            var day = bytes[0];
            var month = bytes[1];
            var year = bytes[2] * 100 + bytes[3];
            var hour = bytes[4];
            var min = bytes[5];
            var sec = bytes[6];
            return new DateTime(year, month, day, hour, min, sec);
        }
    }
}
