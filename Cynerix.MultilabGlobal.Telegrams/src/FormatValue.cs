using System;
using System.Globalization;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Reads the number a numeric formatter writes. A result in state Error is an error; null,
    /// NaN, infinity and a result in any other state than Valid are unknown.
    /// </summary>
    internal static class FormatValue
    {
        internal enum Kind
        {
            Number,
            Unknown,
            Error
        }

        internal static Kind Read(object value, out double number)
        {
            number = double.NaN;
            var result = value as ResultBase;
            if (result != null)
            {
                if (result.State == ResultState.Error)
                {
                    return Kind.Error;
                }
                if (result.State != ResultState.Valid)
                {
                    return Kind.Unknown;
                }
                number = result.Value;
            }
            else if (value is IConvertible && !(value is string))
            {
                number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return double.IsNaN(number) || double.IsInfinity(number) ? Kind.Unknown : Kind.Number;
        }
    }
}
