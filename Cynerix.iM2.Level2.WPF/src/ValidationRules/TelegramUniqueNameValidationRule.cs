using System;
using System.Globalization;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    /// <summary>
    /// Rejects a telegram name that another telegram that is not deleted already uses (trimmed, ignoring case).
    /// </summary>
    public class TelegramUniqueNameValidationRule : UniqueValueValidationRuleBase<Telegram>
    {
        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            if (!(value is String))
            {
                throw new ArgumentException("The value must be of type String.", "value");
            }

            return RejectInUse(DataSource, telegram => String.Equals(telegram.Name?.Trim(), ((string)value).Trim(), StringComparison.OrdinalIgnoreCase), "The name is already in use.");
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The telegram must have a unique name.";
        }
    }
}
