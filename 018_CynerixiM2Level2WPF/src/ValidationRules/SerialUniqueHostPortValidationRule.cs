using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    /// <summary>
    /// Rejects a COM port of this host that another live link already opens: the serial links and the HMS Anybus
    /// modules (which sit on a COM port too).
    /// </summary>
    public class SerialUniqueHostPortValidationRule : ValidationRuleBase
    {
        /// <summary>
        /// The current physical configuration. Required.
        /// </summary>
        public PhysicalConfiguration Current { get; set; }

        /// <summary>
        /// The data source with the physical configurations. Required.
        /// </summary>
        public ObservableCollection<PhysicalConfiguration> DataSource { get; set; }

        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            if (!(value is String))
            {
                throw new ArgumentException("A COM port must be selected.", "value");
            }

            if (DataSource == null || Current == null)
            {
                return true;
            }

            if (DataSource.Any(config => !ReferenceEquals(config, Current) && config.ChangeTracker.State != ObjectState.Deleted
                && String.Equals(PortNameOf(config), (string)value, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ValidationException("The COM port is already in use.");
            }

            return true;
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
