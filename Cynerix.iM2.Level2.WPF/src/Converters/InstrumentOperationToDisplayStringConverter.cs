/*
 * Turns an InstrumentOperation, or a convertible value holding its number, into a short English
 * label for display. Null, UnsetValue, input that is neither the enum nor IConvertible, and Notset
 * all give an empty string. Numeric input is first converted to Int32 with the binding culture and
 * then cast to the enum. A number that matches no member falls to the default branch and shows as
 * its digits.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Instrument.Common;
    using Cynerix.iM2.Level2.WPF.Common;

    public class InstrumentOperationToDisplayStringConverter : ConverterBase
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
                // An enum value is itself IConvertible, so the inner test excludes
                // InstrumentOperation and casts it directly. Any other IConvertible, such as the
                // int 2 or the string "2", is converted to Int32 2 before the cast.
                if ((value is InstrumentOperation) || (value is IConvertible))
                {
                    if ((value is IConvertible) && !(value is InstrumentOperation))
                    {
                        value = ((IConvertible)value).ToInt32(culture);
                    }
                    InstrumentOperation operation = (InstrumentOperation)value;
                    switch (operation)
                    {
                        case InstrumentOperation.OnMeasurementStarted:
                            displayString = "Measurement started";
                            break;
                        case InstrumentOperation.OnMeasurementStopped:
                            displayString = "Measurement stopped";
                            break;
                        case InstrumentOperation.OnNewApplication:
                            displayString = "Application set";
                            break;
                        case InstrumentOperation.OnNewResult:
                            displayString = "New result";
                            break;
                        case InstrumentOperation.OnNewSample:
                            displayString = "New sample";
                            break;
                        case InstrumentOperation.OnPropertyChanged:
                            displayString = "Property changed";
                            break;
                        case InstrumentOperation.OnAnyChange:
                            displayString = "Any change";
                            break;
                        case InstrumentOperation.OnDemand:
                            displayString = "On demand";
                            break;
                        // Notset shows as blank rather than as its name.
                        case InstrumentOperation.Notset:
                            displayString = string.Empty;
                            break;
                        // Members without a label here show their enum name, and a number with no
                        // member shows as its digits.
                        default:
                            displayString = operation.ToString();
                            break;
                    }
                }
            }

            return displayString;
        }

        #endregion
    }
}
