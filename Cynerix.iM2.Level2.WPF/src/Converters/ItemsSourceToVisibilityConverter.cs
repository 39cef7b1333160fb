/*
 * Shows an element only when a collection holds at least one item that counts. Otherwise the
 * element is collapsed, or hidden with the "hidden" parameter. An item with a change tracker
 * counts only when its state is not Deleted, and any other item counts at once.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Collections;
    using System.Windows;
    using Cynerix.iM2.Dal;
    using Cynerix.iM2.Level2.WPF.Common;

    public class ItemsSourceToVisibilityConverter : ConverterBase
    {
        #region --- Methods ---

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starting as hidden means null, UnsetValue, non-enumerable values and empty
            // collections all collapse the element.
            bool hideElement = true;
            Visibility visibility = Visibility.Visible;
            if ( (value != null) && (value != DependencyProperty.UnsetValue) )
            {
                if ( value is IEnumerable )
                {
                    var enumerator = ((IEnumerable)value).GetEnumerator();
                    // The loop stops at the first item that counts. Example: for a Deleted tracked
                    // item followed by a plain object, the first item leaves hideElement true, and
                    // the second sets it false and ends the loop.
                    while ( hideElement && enumerator.MoveNext() )
                    {
                        var obj = enumerator.Current;
                        if ( obj is IObjectWithChangeTracker )
                        {
                            if ( ((IObjectWithChangeTracker)obj).ChangeTracker.State != ObjectState.Deleted )
                            {
                                hideElement = false;
                            }
                        }
                        else
                        {
                            hideElement = false;
                        }
                    }
                }
            }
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
