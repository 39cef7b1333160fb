/*
 * Negates a bool in both directions; anything that is not a bool, including null and UnsetValue,
 * becomes false.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.WPF.Common;

    public class InverseBooleanConverter : ConverterBase
    {
        #region Methods

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ( (value != null) && (value != DependencyProperty.UnsetValue) && (value is bool) )
            {
                return !(bool)value;
            }
            return false;
        }

        /// <summary>
        /// Negation is its own inverse, so ConvertBack reuses Convert; for example, true from the
        /// target is written back as false.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return this.Convert(value, targetType, parameter, culture);
        }

        #endregion
    }
}
