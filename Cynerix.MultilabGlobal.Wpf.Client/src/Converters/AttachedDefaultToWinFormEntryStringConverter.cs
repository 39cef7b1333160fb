/*
 * Value converter that turns any bound value other than null or an empty string into the text
 * "Default" and anything else into null; conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Cynerix.MultilabGlobal.Wpf.Client.Converters
{
    internal class AttachedDefaultToWinFormEntryStringConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The check is written against the object, so a string, number or any other non-empty
            // value all map to the same fixed text.
            if (value != null && value != "")
                
                return "Default";

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
