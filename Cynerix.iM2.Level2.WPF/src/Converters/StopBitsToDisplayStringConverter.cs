/*
 * Shows a System.IO.Ports.StopBits value, or a convertible number for one, as the count of stop
 * bits, for example OnePointFive as "1.5". Null, UnsetValue, non-convertible input and numbers
 * with no member give an empty string.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.IO.Ports;
    using System.Windows;
    using Cynerix.iM2.Level2.WPF.Common;

    public class StopBitsToDisplayStringConverter : ConverterBase
    {
        #region Methods

        public override object Convert(object value,
                                       Type targetType,
                                       object parameter,
                                       System.Globalization.CultureInfo culture)
        {
            string displayString = string.Empty;

            if ((value != null) && (value != DependencyProperty.UnsetValue))
            {
                if ((value is IConvertible) || (value is StopBits))
                {
                    // Every accepted value, the enum included, is converted to Int32 and cast
                    // back. StopBits numbers are None 0, One 1, Two 2 and OnePointFive 3, so an
                    // input of 3 shows "1.5".
                    if ( value is IConvertible )
                    {
                        value = ((IConvertible)value).ToInt32(culture);
                    }
                    StopBits stopBits = (StopBits)value;
                    switch (stopBits)
                    {
                        case StopBits.None:
                            displayString = "0";
                            break;
                        case StopBits.One:
                            displayString = "1";
                            break;
                        case StopBits.OnePointFive:
                            displayString = "1.5";
                            break;
                        case StopBits.Two:
                            displayString = "2";
                            break;
                    }
                }
            }

            return displayString;
        }

        #endregion
    }
}
