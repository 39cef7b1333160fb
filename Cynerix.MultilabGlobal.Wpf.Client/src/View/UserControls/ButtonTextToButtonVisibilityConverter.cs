/*
 * Converts a bound value to a Visibility: null collapses the target element, and any other value,
 * including an empty string, makes it visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    public class ButtonTextToButtonVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
