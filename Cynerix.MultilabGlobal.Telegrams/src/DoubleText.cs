using System;
using System.Globalization;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Writes a number as ASCII text. FixedLength -1 leaves the width free; NrDecimals -1 writes
    /// as many decimals as the value has, or as fit into FixedLength. A width is filled in front
    /// with PreChar; with free decimals a PostChar fills the decimals instead. '\0' as a sign
    /// character writes no sign. SignCharFirst puts the sign before the PreChar fill, otherwise
    /// it stands right before the digits. A value that does not fit is written as ErrorChar
    /// (CeilOnOverflow: as the largest value that fits); an unknown value as UnknownChar.
    /// </summary>
    [Serializable]
    [SupportedType(typeof(double))]
    [SupportedType(typeof(float))]
    [SupportedType(typeof(int))]
    [SupportedType(typeof(long))]
    [SupportedType(typeof(byte))]
    [SupportedType(typeof(ResultBase))]
    public class DoubleText : FormatBase
    {
        public DoubleText()
        {
            DecSep = '.';
            FixedLength = -1;
            NrDecimals = -1;
            NegativeSignChar = '-';
            PositiveSignChar = '\0';
            ErrorChar = 'F';
            UnknownChar = ' ';
            PreChar = ' ';
            PostChar = '\0';
        }

        public override Enums.TelegramFormatTypes TypeId => Enums.TelegramFormatTypes.DoubleText;

        public char DecSep { get; set; }
        public int FixedLength { get; set; }
        public int NrDecimals { get; set; }
        public char NegativeSignChar { get; set; }
        public char PositiveSignChar { get; set; }
        public char ErrorChar { get; set; }
        public char UnknownChar { get; set; }
        public char PreChar { get; set; }
        public char PostChar { get; set; }
        public bool SignCharFirst { get; set; }
        public bool CeilOnOverflow { get; set; }

        public override byte[] GetBytes(object value)
        {
            return ByteConverter.Convert(GetText(value));
        }

        private string GetText(object value)
        {
            double number;
            var kind = FormatValue.Read(value, out number);
            if (kind != FormatValue.Kind.Number)
            {
                return Fill(kind == FormatValue.Kind.Error ? ErrorChar : UnknownChar, Math.Max(FixedLength, 1));
            }

            double abs = Math.Abs(number);
            string digits = Digits(abs, NrDecimals);
            bool negative = number < 0 && digits.Any(c => c >= '1' && c <= '9');
            char sign = negative ? NegativeSignChar : PositiveSignChar;
            string signText = sign == '\0' ? string.Empty : sign.ToString();
            if (FixedLength < 0)
            {
                return signText + digits.Replace('.', DecSep);
            }

            int width = FixedLength - signText.Length;
            if (NrDecimals < 0 && digits.Contains('.'))
            {
                // free decimals: keep as many as fit
                for (int d = digits.Length - digits.IndexOf('.') - 1; digits.Length > width && d > 0;)
                {
                    digits = Digits(abs, --d);
                }
            }
            if (NrDecimals < 0 && PostChar != '\0' && digits.Length < width)
            {
                if (!digits.Contains('.') && width - digits.Length > 1)
                {
                    digits += ".";
                }
                digits = digits.PadRight(width, PostChar);
            }
            if (digits.Length > width)
            {
                if (!CeilOnOverflow || width <= 0)
                {
                    return Fill(ErrorChar, FixedLength);
                }
                int decimals = Math.Max(NrDecimals, 0);
                digits = decimals > 0 && width > decimals + 1
                    ? Fill('9', width - decimals - 1) + "." + Fill('9', decimals)
                    : Fill('9', width);
            }
            string fill = Fill(PreChar == '\0' ? ' ' : PreChar, width - digits.Length);
            digits = digits.Replace('.', DecSep);
            return SignCharFirst ? signText + fill + digits : fill + signText + digits;
        }

        private static string Digits(double abs, int decimals)
        {
            return decimals < 0
                ? abs.ToString("0.###############", CultureInfo.InvariantCulture)
                : abs.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        private static string Fill(char c, int count)
        {
            return c == '\0' || count <= 0 ? string.Empty : new string(c, count);
        }
    }
}
