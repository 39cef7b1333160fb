/*
 * Writes a property of the data container as a float in a chosen byte order, for fields of the
 * form 'Name:FH' or 'Name:FL'. The constructor splits the field at ':' into name and suffix. The
 * property is read by reflection each time GetBytes runs, so the bytes follow the container's
 * current state.
 */
namespace Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue
{
    #region Using
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;

    #endregion

    internal class ValueTelegramChunk : ITelegramChunk
    {
        private readonly string _propertyName;
        private readonly string _suffix;
        private readonly object _dataContainer;
        private readonly IFormatProvider _formatProvider;

        public ValueTelegramChunk(string text, object dataContainer, IFormatProvider formatProvider)
        {
            var splitted = text.Split(new char[] { ':' });
            this._propertyName = GetPropertyName(text);
            this._suffix = splitted[1];
            this._dataContainer = dataContainer;
            this._formatProvider = formatProvider;
        }

        public static bool CanHandle(string text)
        {
            // Accepts any text that holds word characters, a colon, 'F' and then 'H' or 'L'.
            // ValueTextTelegramChunk takes only texts without a colon, so the two never both
            // accept the same text.
            return Regex.IsMatch(text, @"\w+:F[HL]");
        }

        public static string GetPropertyName(string text)
        {
            return text.Split(new char[] { ':' })[0];
        }

        public byte[] GetBytes()
        {
            var propertyName = this._dataContainer.GetType().GetProperty(this._propertyName,
                BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance |
                BindingFlags.FlattenHierarchy)?.GetValue(_dataContainer, null)?.ToString();

            // A missing property (matched by name ignoring case) or a null value gives zero bytes.
            if (propertyName == null)
            {
                return Encoding.ASCII.GetBytes(String.Empty);
            }

            char[] suffixes = this._suffix.ToArray();
            byte[] parsedSource;
            if (suffixes[0] == 'F')
            {
                // The value goes through ToString and is parsed back with _formatProvider; text
                // that does not parse becomes NaN rather than raising an error.
                if (!float.TryParse(propertyName, NumberStyles.Number | NumberStyles.AllowExponent, this._formatProvider, out float parsedValue))
                {
                    parsedValue = float.NaN;
                }

                parsedSource = BitConverter.GetBytes(parsedValue);
            }
            else
            {
                parsedSource = new byte[0]; // no other value types supported
            }

            switch (suffixes[1])
            {
                // 'H' puts the most significant byte first: 1.0 (0x3F800000) gives 3F 80 00 00,
                // and 'L' gives 00 00 80 3F on any machine.
                case 'H':
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(parsedSource);
                    }

                    break;

                case 'L':
                    if (!BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(parsedSource);
                    }

                    break;
            }

            return parsedSource;
        }
    }
}
