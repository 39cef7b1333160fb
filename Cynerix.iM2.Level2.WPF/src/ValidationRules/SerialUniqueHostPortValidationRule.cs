using System;
using System.Globalization;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    /// <summary>
    /// Rejects a COM port of this host that another live link already opens: the serial links and the HMS Anybus
    /// modules (which sit on a COM port too).
    /// </summary>
    public class SerialUniqueHostPortValidationRule : UniqueValueValidationRuleBase<PhysicalConfiguration>
    {
        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            if (!(value is String))
            {
                throw new ArgumentException("A COM port must be selected.", "value");
            }

            return RejectInUse(DataSource, config => String.Equals(PortNameOf(config), (string)value, StringComparison.OrdinalIgnoreCase), "The COM port is already in use.");
        }

        private static string PortNameOf(PhysicalConfiguration config)
        {
            return (config as SerialConfiguration)?.PortName ?? (config as HmsAnybusConfiguration)?.PortName;
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The COM port must be unique.";
        }
    }
}
