/*
 * Swaps Visible with Collapsed, or with Hidden when the parameter text is "hidden" in any case.
 * Collapsed and Hidden both become Visible, and null, UnsetValue and non-Visibility input also
 * give Visible.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.WPF.Common;

    public class InverseVisibilityConverter : ConverterBase
    {
        #region --- Methods ---

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Visible;
            if ( (value != null) && (value != DependencyProperty.UnsetValue) )
            {
                if ( value is Visibility )
                {
                    if ( (Visibility)value != Visibility.Visible )
                    {
                        visibility = Visibility.Visible;
                    }
                    else
                    {
                        visibility = Visibility.Collapsed;
                        if ( (parameter != null) && (parameter.ToString().ToLower().Equals("hidden")) )
                        {
                            visibility = Visibility.Hidden;
                        }
                    }
                }
            }

            return visibility;
        }

        /// <summary>
        /// ConvertBack reuses Convert. For example, converting Hidden gives Visible, and converting
        /// that Visible back with no parameter gives Collapsed, not Hidden.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return this.Convert(value, targetType, parameter, culture);
        }

        #endregion
    }
}
