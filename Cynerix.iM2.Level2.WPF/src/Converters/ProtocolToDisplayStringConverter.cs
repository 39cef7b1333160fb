/*
 * Maps a ProtocolId, or a convertible number for one, to a spaced display name. Other members, and
 * numbers with no member, fall back to the enum's own ToString. Null, UnsetValue and
 * non-convertible input give an empty string. PhysicalToDescriptionConverter calls this converter
 * directly with the culture.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.PhysicalLayer.Protocols;
    using Cynerix.iM2.Level2.WPF.Common;

    public class ProtocolToDisplayStringConverter : ConverterBase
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
                if ((value is ProtocolId) || (value is IConvertible))
                {
                    // The enum is itself IConvertible, so a ProtocolId also goes through ToInt32
                    // and is cast back; a string such as "2" is parsed to 2 under the binding
                    // culture.
                    if (value is IConvertible)
                    {
                        value = ((IConvertible)value).ToInt32(culture);
                    }
                    ProtocolId protocolId = (ProtocolId)value;
                    switch (protocolId)
                    {
                        case ProtocolId.NoProtocol:
                            displayString = "No Protocol";
                            break;
                        case ProtocolId.StxBccEtx:
                            displayString = "Stx Bcc Etx";
                            break;
                        case ProtocolId.StxEtxBcc:
                            displayString = "Stx Etx Bcc";
                            break;
                        case ProtocolId.StxEtx:
                            displayString = "Stx Etx";
                            break;
                        // Unlabelled members show their enum name, and a number with no member
                        // shows as its digits.
                        default:
                            displayString = protocolId.ToString();
                            break;
                    }
                }
            }
            
            return displayString;
        }

        #endregion
    }
}
