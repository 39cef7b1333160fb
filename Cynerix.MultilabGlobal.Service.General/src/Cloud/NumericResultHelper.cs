using System;

using Cynerix.IoT.CloudMessages.Common;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Cloud
{
    /// <summary>
    /// Chooses the cloud ValueDataType for a numeric result: Float when decimals are positive or
    /// unknown, otherwise the smallest integer type that holds the value.
    /// </summary>
    public static class NumericResultHelper
    {
        public class NumericResultInfo
        {
            public NumericResultInfo(ValueDataType valueDataType, int? numberOfDecimals, object value)
            {
                ValueDataType = valueDataType;
                NumberOfDecimals = numberOfDecimals;
                Value = value;
            }

            public ValueDataType ValueDataType { get; }

            public int? NumberOfDecimals { get; }

            public object Value { get; }
        }

        /// <summary>
        /// Builds the payload object with the correct DataTypes to embed into cloud messages
        /// </summary>
        /// <param name="d">The number associated with this result</param>
        /// <param name="numberOfDecimals">
        /// The original Multilab Dp/Dr value for the Result. The value is used to setup the datatype for the cloud messages and 
        /// the cloud messages <see cref="ValueDataType"/>.<see cref="ValueDataType.Float"/> when serialized to JSON ensure 
        /// the '0' number data is preserved during serialization, i.e. '4.0' is not converted to '4', for equality tests. 
        /// </param>
        /// <returns></returns>
        public static NumericResultInfo Create(double d, int numberOfDecimals)
        {
            // Explicitly set the decimals
            if (numberOfDecimals > 0)
            {
                // Positive decimals keep the double as Float, so for example 4.0 with 1 decimal is
                // sent as Float with 1 decimal, not as an integer.
                return new NumericResultInfo(ValueDataType.Float, numberOfDecimals, d);
            }

            // Negative => We don't know the number of decimals coming from the analytical method 
            if (numberOfDecimals < 0)
            {
                // Unknown decimals keep the value as Float with no decimal count.
                return new NumericResultInfo(ValueDataType.Float, null, d);
            }

            // Default number of decimals, unless we're converting to an int or long
            if (!d.IsValidNumber())
            {
                // NaN and infinities cannot become integers, so they stay Float even with zero
                // decimals.
                return new NumericResultInfo(ValueDataType.Float, null, d); // Presumably NaN or Infinity 
            }

            // Additional helping downcasting our double to an int or a long (for the cloud messages)
            // At this point, number of decimals is zero (numberOfDecimals == 0)
            if (TryConvertToInt(d, out int i))
            {
                // With zero decimals, a fractional value is rounded, for example 2.5 becomes 2 and
                // 3.5 becomes 4.
                return new NumericResultInfo(ValueDataType.Int, 0, i);
            }

            // Reached for whole values outside the int range, for example 3e9.
            if (TryConvertToLong(d, out long l))
            {
                return new NumericResultInfo(ValueDataType.Int64, 0, l);
            }

            // Hope we don't get here!
            return new NumericResultInfo(ValueDataType.Float, null, d);
        }

        private static bool IsValidNumber(this double d)
        {
            if (double.IsInfinity(d))
            {
                return false;
            }

            if (double.IsNaN(d))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the range on the value rounded to even before converting; out-of-range values
        /// return false instead of relying on the exception.
        /// </summary>
        private static bool TryConvertToInt(double d, out int result)
        {
            result = default(int);

            if (!d.IsValidNumber())
            {
                return false;
            }

            // Convert.ToInt32 also rounds half to even, so this check matches the value that will
            // actually be converted.
            double roundedValue = Math.Round(d, MidpointRounding.ToEven);

            // A value just over a bound can still round into range, for example 2147483647.4
            // rounds to int.MaxValue and passes.
            if (roundedValue < int.MinValue || roundedValue > int.MaxValue)
            {
                return false;
            }

            try
            {
                result = Convert.ToInt32(d);

                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        private static bool TryConvertToLong(double d, out long result)
        {
            result = default(long);

            if (!d.IsValidNumber())
            {
                return false;
            }

            // long.MaxValue converts to the double 2^63, so 2^63 itself passes this check;
            // Convert.ToInt64 then overflows and the catch returns false.
            double roundedValue = Math.Round(d, MidpointRounding.ToEven);

            if (roundedValue < long.MinValue || roundedValue > long.MaxValue)
            {
                return false;
            }

            try
            {
                result = Convert.ToInt64(d);

                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }
    }
}
