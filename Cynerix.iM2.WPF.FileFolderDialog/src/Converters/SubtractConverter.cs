/*
 * Subtracts an integer converter parameter from a bound double, for example 200.0 with parameter
 * 10 gives 190.0. Null values stay null; other types throw on the casts.
 */
namespace Cynerix.iM2.WPF.FileFolderDialog.Converters {
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class SubtractConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value != null) {
                int subtrahend = (int)parameter;
                return (double)value - subtrahend;
            }
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
