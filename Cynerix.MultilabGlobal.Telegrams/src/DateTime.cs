using System;
using System.Globalization;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Writes a point in time as ASCII text with a .NET format string (invariant culture). No
    /// time is written as UnknownChar, as wide as the format makes a time.
    /// </summary>
    [Serializable]
    [SupportedType(typeof(System.DateTime))]
    public class DateTime : FormatBase
    {
        public DateTime()
            : this("dd.MM.yyyy HH:mm:ss")
        {
        }

        public DateTime(string formatString)
        {
            FormatString = formatString;
            UnknownChar = ' ';
        }

        public override Enums.TelegramFormatTypes TypeId => Enums.TelegramFormatTypes.DateTime;

        public string FormatString { get; set; }
        public char UnknownChar { get; set; }

        public override byte[] GetBytes(object value)
        {
            if (!(value is System.DateTime))
            {
                int length = System.DateTime.MinValue.ToString(FormatString, CultureInfo.InvariantCulture).Length;
                return ByteConverter.Convert(UnknownChar == '\0' ? string.Empty : new string(UnknownChar, length));
            }
            return ByteConverter.Convert(((System.DateTime)value).ToString(FormatString, CultureInfo.InvariantCulture));
        }
    }
}
