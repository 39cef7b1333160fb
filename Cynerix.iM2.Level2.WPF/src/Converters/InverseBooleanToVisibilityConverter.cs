/*
 * Negates a bool and hands it to BooleanToVisibilityConverter, so true gives Collapsed, or Hidden
 * with the "hidden" parameter, and false gives Visible.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.WPF.Common;

    public class InverseBooleanToVisibilityConverter : ConverterBase
    {
        #region Methods

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Visible;
            // Non-bool input skips the delegate and stays Visible, which is the same result
            // BooleanToVisibilityConverter gives for such input.
            if ( (value != null) && (value != DependencyProperty.UnsetValue) && (value is bool) )
            {
                bool boolValue = !(bool)value;
                visibility = (Visibility)new BooleanToVisibilityConverter().Convert(boolValue, targetType, parameter, culture);
            }

            return visibility;
        }

        #endregion
    }
}
