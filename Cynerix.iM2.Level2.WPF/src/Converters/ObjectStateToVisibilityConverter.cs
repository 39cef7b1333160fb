/*
 * Hides an element whose ObjectState is Deleted, collapsing it, or hiding it when the parameter
 * text is "hidden". Any other state, and null, UnsetValue or non-ObjectState input, leaves the
 * element Visible.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Dal;
    using Cynerix.iM2.Level2.WPF.Common;

    public class ObjectStateToVisibilityConverter : ConverterBase
    {
        #region --- Methods ---

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool hideElement = false;
            Visibility visibility = Visibility.Visible;
            if ( (value != null) && (value != DependencyProperty.UnsetValue) )
            {
                if ( value is ObjectState )
                {
                    if ( (ObjectState)value == ObjectState.Deleted )
                    {
                        hideElement = true;
                    }
                }
            }
            // The "hidden" check ignores case; Hidden keeps the element's layout space, while
            // Collapsed releases it.
            if ( hideElement )
            {
                visibility = Visibility.Collapsed;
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
