/*
 * Turns a System.IO.Ports.Parity value, or a convertible number for one, into its English name.
 * Null, UnsetValue, non-convertible input and numbers that match no member give an empty string.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.IO.Ports;
    using System.Windows;
    using Cynerix.iM2.Level2.WPF.Common;

    public class ParityToDisplayStringConverter : ConverterBase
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
                if ((value is IConvertible) || (value is Parity))
                {
                    // Parity is an enum and so is also IConvertible, so every accepted value goes
                    // through ToInt32 and is cast back; for example, Parity.Odd becomes 1 and is
                    // cast back to Odd.
                    if (value is IConvertible)
                    {
                        value = ((IConvertible)value).ToInt32(culture);
                    }
                    Parity parity = (Parity)value;
                    // There is no default branch, so a number such as 7 matches no case and the
                    // string stays empty.
                    switch (parity)
                    {
                        case Parity.Even:
                            displayString = "Even";
                            break;
                        case Parity.None:
                            displayString = "None";
                            break;
                        case Parity.Mark:
                            displayString = "Mark";
                            break;
                        case Parity.Odd:
                            displayString = "Odd";
                            break;
                        case Parity.Space:
                            displayString = "Space";
                            break;
                    }
                }
            }

            return displayString;
        }

        #endregion
    }
}
