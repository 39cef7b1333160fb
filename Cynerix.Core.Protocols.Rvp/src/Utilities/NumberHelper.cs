/*
 * Builds numeric format strings and counts the characters that the integral and fractional parts
 * of a double take.
 */
using System;

namespace Cynerix.Core.Protocols.Rvp.Utilities
{
    /// <inheritdoc />
    public class NumberHelper : INumberHelper
    {
        /// <inheritdoc />
        public string CreateFormat(int precision)
        {
            // A negative precision yields a format with optional fraction digits; a positive one
            // fixes the digit count, so precision 3 gives "0.000".
            const string allowedFormat = "0.############";
            if (precision < 0)
            {
                return allowedFormat;
            }

            if (precision == 0)
            {
                return "0";
            }

            var format = "0.";
            while (precision-- > 0)
            {
                format += "0";
            }

            return format;
        }

        /// <inheritdoc />
        public byte GetFractionalSize(double val, byte maxSize)
        {
            var absolute = Math.Abs(val);
            // The fraction is rounded to maxSize places, then shifted left one digit per loop
            // until nothing is left. Rounding each step removes binary noise such as 7.5000000001.
            // For example, -3.75 gives 0.75, then 7.5, then 75, so the result is 2.
            var fractionalResult = Math.Round(absolute - Math.Truncate(absolute), maxSize);
            var elements = 0;

            while (fractionalResult % 1 > 0)
            {
                elements++;
                fractionalResult = Math.Round(fractionalResult * 10, maxSize);
            }
            return (byte) elements;
        }

        /// <inheritdoc />
        public ushort GetIntegralSize(double val)
        {
            // Convert.ToUInt64 rounds to the nearest whole number, so 9.6 counts as 10 (two
            // digits). A negative sign adds one, so -123.4 gives 4, and the do-while counts zero
            // as one digit.
            var absolute = Convert.ToUInt64(Math.Abs(val));

            ushort stringValue = 0;
            if (val < 0)
            {
                stringValue++;
            }
            do
            {
                stringValue++;
                absolute /= 10;
            }
            while (absolute > 0);

            return stringValue;
        }
    }
}
