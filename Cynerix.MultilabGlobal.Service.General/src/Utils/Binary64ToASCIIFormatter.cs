/*
 * Turns a double into a fixed-width text field. Format first picks how many integer and decimal
 * columns to use in ComputePartitions, then renders the value with a zero-padded .NET custom
 * format and swaps the padding zeros, the decimal point and the sign for the configured
 * characters. In Total mode the width comes from FixedLength, and in Partition mode from
 * FixedIntegers and FixedPrecision. A NaN gives a field filled with UnknownChar. Any exception
 * while rendering, including a value too wide for its columns, gives a field filled with
 * ErrorChar. The settings are public fields that are read again on every call.
 */
using System;

using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    public class Binary64ToASCIIFormatter
    {
        #region Public Enums

        public enum SizeMode{ Total, Partition }

        #endregion

        #region Public Parameters

        public char NegSign = '-';

        public char PosSign = '\0';

        /// <summary>
        /// PreChar replaces the leading padding zeros but not the units digit, and PostChar
        /// replaces trailing zeros after the decimal point.
        /// </summary>
        public char PreChar = '0';
        public char PostChar = '0';
            
        public char ErrorChar = 'F';
        public char UnknownChar = '?';

        public char DecSep = '.';

        /// <summary>
        /// When false, the sign goes in the padding column just left of the first digit: -5.25 with
        /// 5 integer columns gives "000-5.25" instead of "-0005.25". A PosSign of '\0' counts as
        /// unused, so by default non-negative values get no sign column.
        /// </summary>
        public bool SignBeforePreChars = true;

        public int FixedLength = UNLIMITED;
        public int FixedPrecision = UNLIMITED;
        public int FixedIntegers = UNLIMITED;

        /// <summary>
        /// When set, a value too wide for its integer columns is clamped to the largest value that
        /// fits, keeping its sign, instead of producing the error field.
        /// </summary>
        public bool ContainOverflow;

        public SizeMode Mode;

        #endregion

        #region Public Methods

        public string Format(double value)
        {
            if (double.IsNaN(value))
                return Format(UnknownChar);

            int x, y;
            Binary64Info i = new Binary64Info(value);

            ComputePartitions(i, out x, out y);

            try
            {
                return Format(i, x, y);
            }
            catch
            {
                return Format(ErrorChar);
            }
        }

        #endregion

        #region Public Constants

        internal const int UNLIMITED = -1;

        internal const char UNUSED = '\0';
        internal const char PLACEHOLDER = '0';

        #endregion

        #region Internal Constants

        internal const char DEFSEP = '.';

        #endregion

        #region Private Class <Binary64ToASCIIFormatter.Binary64Info>

        private class Binary64Info
        {
            #region Public Constructor

            public Binary64Info(double value)
            {
                Value           = value;
                IntegerCount    = GetIntegerCount(Value);
                DecimalCount    = GetDecimalCount(Value);
            }

            #endregion

            #region Public Properties

            public double Value{ get; private set; }

            public int IntegerCount{ get; private set; }
            
            public int DecimalCount{ get; private set; }

            #endregion

            #region Public Methods

            /// <summary>
            /// Rounds Value to the given number of decimals and reports whether the count of
            /// integer digits stays the same. For example, 9.96 rounded to one decimal becomes
            /// 10.0, which has two integer digits, so it returns false.
            /// </summary>
            public bool MaintainsShape(int roundToPrecision)
            {
                if (roundToPrecision < 0)
                    return true;

                StringBuilder format = new StringBuilder('0'.ToString());
                if (roundToPrecision > 0)
                    format.Append(DEFSEP).Append('0', roundToPrecision);

                return (new Binary64Info(double.Parse(Value.ToString(format.ToString()))).IntegerCount == IntegerCount);
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Counts the digits of the truncated integer part with the minus sign suppressed, so
            /// -12.7 gives 2 and 0.4 gives 1. The sign column is added separately by
            /// GetTotalIntegerCount.
            /// </summary>
            private static int GetIntegerCount(double value)
            {
                if (double.IsNaN(value))
                    return 1;

                NumberFormatInfo fi = new NumberFormatInfo();
                fi.NegativeSign = string.Empty;

                return ((int) value).ToString("d", fi).Length;

            }

            /// <summary>
            /// Counts the characters after the '.' in the general rendering, so 12.345 gives 3 and
            /// 7.0, rendered "7", gives 0.
            /// </summary>
            private static int GetDecimalCount(double value)
            {
                if (double.IsNaN(value))
                    return 0;

                NumberFormatInfo fi = new NumberFormatInfo();

                string s = value.ToString(fi);

                int dIdx = s.IndexOf(fi.NumberDecimalSeparator[0]);

                return (dIdx == -1) ? 0 : (s.Length-1 - dIdx);
            }

            #endregion
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Matches leading zeros but leaves the last zero before the point or the end of the
        /// string, so "0005.20" matches "000" and "0000" matches "000".
        /// </summary>
        private static readonly Regex LEADING_ZERO_PATTERN = new Regex(@"^[0]+(?![.]|$)", RegexOptions.Compiled);
        /// <summary>
        /// Matches the run of zeros at the end of the string only when a '.' comes before it, so
        /// "12.500" matches "00".
        /// </summary>
        private static readonly Regex TRAILING_ZERO_PATTERN = new Regex(@"(?<=[.].*)[0]+$", RegexOptions.Compiled);

        #endregion

        #region MyRegion

        /// <summary>
        /// fixInt counts the sign column. For example, -5.25 with 2 integer columns and 4 decimals
        /// is rendered as "05.2500", and then the sign overwrites column 0 to give "-5.2500".
        /// </summary>
        private string Format(Binary64Info valueInfo, int intPartition, int decimalPartition)
        {

            bool reqSign = RequiresSign(valueInfo.Value);
            bool maintColumns = valueInfo.MaintainsShape(decimalPartition);

            int finalCount = GetTotalIntegerCount(valueInfo) + (maintColumns ? 0 : 1);
            int finalDecCount = valueInfo.DecimalCount;

            int fixInt = (intPartition  == UNLIMITED) ? finalCount     : intPartition;
            int fixDec = (decimalPartition == UNLIMITED) ? finalDecCount : decimalPartition;

            if (finalCount > fixInt)
            {
                if (!ContainOverflow)
                    throw new OverflowException(valueInfo.Value.ToString() + " does not fit");

                // Clamping is impossible when the single integer column is taken by the sign, or
                // when the partition settings allow no integer digits but do allow decimals.
                if ((intPartition == 1 && reqSign) || (FixedIntegers == 0 && FixedPrecision > 0))
                    throw new OverflowException(valueInfo.Value.ToString() + " does not fit");

                int ifx = intPartition - ((reqSign) ? 1 : 0);
                int dfx = fixDec;
                // This is the largest magnitude that fits: with 3 integer columns, a sign and 1
                // decimal, ifx is 2 and the clamp is 100 - 0.1 = 99.9, or -99.9 for a negative
                // value.
                double maxValue = Math.Pow(10, ifx) - Math.Pow(10, -dfx);
                if (valueInfo.Value < 0)
                    maxValue = -maxValue;

                return Format(new Binary64Info(maxValue), intPartition, decimalPartition);
            }

            StringBuilder sb = new StringBuilder();

            // rc is the number of padding columns left of the digits, sign column included, and
            // signIdx picks the last of them when the sign does not go first.
            int rc = fixInt - valueInfo.IntegerCount - ((maintColumns) ? 0 : 1);
            int signIdx = (SignBeforePreChars) ? 0 : Math.Max(0, rc-1);

            sb.Append('0', fixInt);
            if (fixDec > 0)
                sb.Append(DEFSEP).Append('0', fixDec);

            NumberFormatInfo fi = new NumberFormatInfo();
            fi.NegativeSign = string.Empty;

            string result = valueInfo.Value.ToString(sb.ToString(), fi);

            // The index of the point is taken before the regex passes. Those passes replace
            // characters one for one, so the index stays valid. The swap to DecSep has to come
            // after them because both patterns look for '.'.
            int ds = result.IndexOf(DEFSEP);
            result = LEADING_ZERO_PATTERN.Replace(result, delegate(Match m)
            {
                return m.Value.Replace('0', PreChar);
            });
            result = TRAILING_ZERO_PATTERN.Replace(result, delegate(Match m)
            {
                return m.Value.Replace('0', PostChar);
            });
            if (ds != -1)
                result = result.Remove(ds, 1).Insert(ds, DecSep.ToString());

            if (reqSign)
            {
                char sign = (valueInfo.Value < 0) ? NegSign : PosSign;
                result = result.Remove(signIdx, 1).Insert(signIdx, sign.ToString());
            }

            return result;
        }

        /// <summary>
        /// Fills the whole field with one character. In Total mode it writes FixedLength copies,
        /// and in Partition mode FixedIntegers copies, then DecSep and FixedPrecision copies;
        /// either way at least one. For example, 3 integers, 2 decimals and 'F' give "FFF.FF".
        /// </summary>
        private string Format(char value)
        {
            StringBuilder sb = new StringBuilder();
            if (Mode == SizeMode.Total)
            {
                sb.Append(value, Math.Max(1, FixedLength));
            }
            else
            {
                sb.Append(value, Math.Max(1, FixedIntegers));
                if (FixedPrecision > 0)
                    sb.Append(DecSep).Append(value, FixedPrecision);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Example in Total mode with FixedLength 4 and 9.996: integers = min(4,1) = 1 and decimals
        /// = 4-1-1 = 2. Rounding to 10.00 breaks the shape, so the split becomes 2 integers and 1
        /// decimal, rendering "10.0".
        /// </summary>
        private void ComputePartitions(Binary64Info valueInfo, out int intPartition, out int decimalPartition)
        {
            if (Mode == SizeMode.Total)
            {
                if (FixedLength == UNLIMITED)
                {
                    intPartition    = GetTotalIntegerCount(valueInfo);
                    decimalPartition = valueInfo.DecimalCount;
                }
                else
                {
                    intPartition    = Math.Min(FixedLength, GetTotalIntegerCount(valueInfo));
                    decimalPartition = Math.Max(0, FixedLength-intPartition-1);

                    if (decimalPartition == 0)
                    {
                        intPartition = FixedLength;
                        return;
                    }

                    if (!valueInfo.MaintainsShape(decimalPartition))
                    {
                        ++intPartition;
                        --decimalPartition;

                        // Once the last decimal is given up, the column the decimal point would
                        // have used goes to the integers as well.
                        if (decimalPartition == 0)
                        {
                            ++intPartition;
                            return;
                        }
                    }
                }
            }
            else
            {
                intPartition    = FixedIntegers;
                decimalPartition = FixedPrecision;
            }
        }

        private bool RequiresSign(double value)
        {
            return ((value < 0 && NegSign != UNUSED) || (value >= 0 && PosSign != UNUSED));
        }

        private int GetTotalIntegerCount(Binary64Info valueInfo)
        {
            return valueInfo.IntegerCount + ((RequiresSign(valueInfo.Value)) ? 1 : 0);
        }

        #endregion
    }
}
