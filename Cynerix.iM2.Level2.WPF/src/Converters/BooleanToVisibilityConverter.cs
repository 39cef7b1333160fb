/*
 * Maps a bool to Visibility: true gives Visible and false gives Collapsed, or Hidden when the
 * parameter text is "hidden".
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.WPF.Common;

    public class BooleanToVisibilityConverter : ConverterBase
    {
        #region --- Methods ---

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool hideElement = false;
            Visibility visibility = Visibility.Visible;
            // Null, UnsetValue and non-bool values leave hideElement false, so they show the
            // element.
            if ( (value != null) && (value != DependencyProperty.UnsetValue) )
            {
                if ( value is bool )
                {
                    hideElement = !(bool)value;
                }
            }
            if ( hideElement )
            {
                visibility = Visibility.Collapsed;
                // The match uses ToLower, so "Hidden" and "HIDDEN" also work; any other parameter
                // keeps Collapsed.
                if ( (parameter != null) && (parameter.ToString().ToLower().Equals("hidden")) )
                {
                    visibility = Visibility.Hidden;
                }
            }

            return visibility;
        }

        #endregion
    }
}
