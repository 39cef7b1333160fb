/*
 * Names the kind of telegram parser behind a value, which may be a parser, a parser Type, or a
 * Telegram whose Parser is read. Each form is reduced to an ITelegramParser and tested against
 * three parser classes. Anything else gives "Unsupported", while null, UnsetValue and other input
 * give an empty string.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.DataLayer.Parsers;
    using Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue;
    using Cynerix.iM2.Level2.Entities;
    using Cynerix.iM2.Level2.WPF.Common;

    public class TelegramToTelegramTypeConverter : ConverterBase
    {
        #region --- Methods ---

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string telegramtypeName = string.Empty;
            if ( (value != null) && (value != DependencyProperty.UnsetValue) )
            {
                if ( (value is ITelegramParser) || (value is Type) || (value is Telegram) )
                {
                    if ( value is Type )
                    {
                        // A Type is instantiated with its parameterless constructor only so it can
                        // be tested; the cast throws if the new object is not an ITelegramParser.
                        value = (ITelegramParser)Activator.CreateInstance((Type)value);
                    }
                    else if ( value is Telegram )
                    {
                        value = ((Telegram)value).Parser;
                    }

                    // A Telegram with a null Parser arrives here as null; every is-test then fails
                    // and the result is "Unsupported".
                    var telegramParser = (ITelegramParser)value;
                    if ( telegramParser is BasicValueTelegramParser )
                    {
                        telegramtypeName = "Basic";
                    }
                    else if ( telegramParser is FormattedValueTelegramParser )
                    {
                        telegramtypeName = "Formatted";
                    }
                    else if ( telegramParser is RegisterTelegramParser )
                    {
                        telegramtypeName = "Register";
                    }
                    else
                    {
                        telegramtypeName = "Unsupported";
                    }
                }
            }

            return telegramtypeName;
        }

        #endregion
    }
}
