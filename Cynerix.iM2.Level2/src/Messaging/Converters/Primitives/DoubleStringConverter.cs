/*
 * Writes a double as 14 ASCII characters: a sign, six integer digits, a point and six fractional
 * digits, e.g. 12.5 becomes "+000012.500000".
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System.Globalization;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    /// <summary>
    /// Converts a double value into a printable ASCII representation.
    /// </summary>
    internal sealed class DoubleStringConverter : FormatConverterBase<double>
    {
        public const string DefaultFormat = "000000.000000";

        /// <summary>
        /// One character beyond the 13-character format leaves room for the sign.
        /// </summary>
        public DoubleStringConverter() : base(DefaultFormat, CultureInfo.InvariantCulture, DefaultFormat.Length + 1)
        {
        }

        public override byte[] GetBytes(double value)
        {
            string valueAsString = null;
            if (double.IsNaN(value))
            {
                // Marker for NaN; it fails to parse when read back, and GetValue turns that
                // failure into NaN again.
                valueAsString = "+FFFFFF.FFFFFF";
            }
            else
            {
                valueAsString = value.ToString(Format, FormatProvider);
                // Only non-negative values need the plus, because ToString already emits the
                // minus. A value of a million or more gives a longer string, which StringConverter
                // rejects with ArgumentException.
                if (value >= 0.0)
                {
                    valueAsString = "+" + valueAsString;
                }
            }

            return StringConverter.GetBytes(valueAsString);
        }

        public override double GetValue(byte[] bytes)
        {
            double value;
            if(!double.TryParse(StringConverter.GetValue(bytes), NumberStyles.Float, FormatProvider, out value))
            {
                // Any unparsable text, not only the NaN marker, is read as NaN instead of
                // throwing.
                value = double.NaN;
            }
            return value;
        }
    }
}
