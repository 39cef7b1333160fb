/*
 * Base for one-way WPF binding converters: subclasses must supply Convert, and ConvertBack throws
 * NotSupportedException unless a subclass overrides it.
 */
namespace Cynerix.iM2.Level2.WPF.Common
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    public abstract class ConverterBase : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
