/*
 * Returns the negation of ObjectAccessLevelToBooleanConverter for an ObjectAccessLevel, and passes
 * the parameter through so that "key" still applies.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.WPF.Common;

    public class InverseObjectAccessLevelToBooleanConverter : ConverterBase
    {
        #region Methods

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isEnabled = false;
            // Input that is not an ObjectAccessLevel returns false without being negated.
            if ( (value != null) && (value != DependencyProperty.UnsetValue) && (value is ObjectAccessLevel) )
            {
                isEnabled = !((bool)new ObjectAccessLevelToBooleanConverter().Convert(value, targetType, parameter, culture));
            }

            return isEnabled;
        }

        #endregion
    }
}
