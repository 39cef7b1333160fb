using System;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Writes a text as (extended) ASCII. With a FixedLength (-1: free) a shorter text is filled
    /// in front with PreChar, or after it with spaces when PreChar is '\0'; a longer text is cut
    /// when Truncate is set and sent whole otherwise. No text is written as UnknownChar, a result
    /// in state Error as ErrorChar.
    /// </summary>
    [Serializable]
    [SupportedType(typeof(string))]
    [SupportedType(typeof(TelegramText))]
    public class Ascii : FormatBase
    {
        public Ascii()
        {
            FixedLength = -1;
            Truncate = true;
            PreChar = '\0';
            UnknownChar = ' ';
            ErrorChar = 'F';
        }

        public override Enums.TelegramFormatTypes TypeId => Enums.TelegramFormatTypes.Ascii;

        public int FixedLength { get; set; }
        public bool Truncate { get; set; }
        public char PreChar { get; set; }
        public char UnknownChar { get; set; }
        public char ErrorChar { get; set; }

        public override byte[] GetBytes(object value)
        {
            var result = value as ResultBase;
            if (result != null && result.State == ResultState.Error)
            {
                return ByteConverter.Convert(new string(ErrorChar, Math.Max(FixedLength, 1)));
            }
            string text = value?.ToString();
            if (text == null)
            {
                return ByteConverter.Convert(UnknownChar == '\0' ? string.Empty : new string(UnknownChar, Math.Max(FixedLength, 0)));
            }
            if (FixedLength >= 0)
            {
                if (text.Length > FixedLength && Truncate)
                {
                    text = text.Substring(0, FixedLength);
                }
                text = PreChar == '\0' ? text.PadRight(FixedLength) : text.PadLeft(FixedLength, PreChar);
            }
            return ByteConverter.Convert(text);
        }
    }
}
