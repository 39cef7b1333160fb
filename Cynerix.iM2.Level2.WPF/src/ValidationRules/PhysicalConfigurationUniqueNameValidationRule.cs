using System;
using System.Globalization;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    /// <summary>
    /// Rejects a link name that another link that is not deleted already uses (trimmed, ignoring case).
    /// </summary>
    public class PhysicalConfigurationUniqueNameValidationRule : UniqueValueValidationRuleBase<PhysicalConfiguration>
    {
        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            if (!(value is String))
            {
                throw new ArgumentException("The value must be of type String.", "value");
            }

            return RejectInUse(DataSource, config => String.Equals(config.Name?.Trim(), ((string)value).Trim(), StringComparison.OrdinalIgnoreCase), "The name is already in use.");
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The physical configuration must have a unique name.";
        }
    }
}
