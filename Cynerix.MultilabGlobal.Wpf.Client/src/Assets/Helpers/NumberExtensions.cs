using System;
using System.Globalization;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers
{
    /// <summary>Number formatting used by the formula editor.</summary>
    public static class NumberExtensions
    {
        /// <summary>The value with that many decimals in the current UI culture; NaN and infinities by name.</summary>
        public static string DoubleToText(this double value, int decimals)
        {
            CultureInfo culture = LocalizationManager.Culture ?? CultureInfo.CurrentCulture;
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value.ToString(culture);
            return value.ToString("F" + Math.Max(0, Math.Min(15, decimals)), culture);
        }
    }
}
