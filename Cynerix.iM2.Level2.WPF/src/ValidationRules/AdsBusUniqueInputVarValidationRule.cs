using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    /// <summary>
    /// Rejects an input variable that another live ADS bus link already uses.
    /// </summary>
    public class AdsBusUniqueInputVarValidationRule : ValidationRuleBase
    {
        /// <summary>
        /// The current physical configuration. Required.
        /// </summary>
        public PhysicalConfiguration Current
        {
            get;
            set;
        }
        
        protected override string ProvideDefaultErrorMessage()
        {
            return "The ads bus must have a unique input variable.";
        }

        /// <summary>
        /// The data source with the physical configurations. Required.
        /// </summary>
        public ObservableCollection<PhysicalConfiguration> DataSource { get; set; }

        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns>A <see cref="T:System.Windows.Controls.ValidationResult"/> object.</returns>
        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            if (value == null || !(value is String))
            {
                throw new ArgumentException("The value must be of type String.", "value");
            }

            string current = (string)value;

            // This rule only checks ADS bus links and passes when it is not wired up.
            if (DataSource == null || Current == null || !(Current is AdsBusConfiguration))
            {
                return true;
            }

            foreach (PhysicalConfiguration config in DataSource)
            {
                // Skips this link itself and links marked Deleted, so a removed link does not
                // block its variable from being used again.
                if (!ReferenceEquals(config, Current) && config.ChangeTracker.State != ObjectState.Deleted && config is AdsBusConfiguration)
                {
                    // The comparison is exact and case-sensitive, so names that differ only in
                    // case or spacing are accepted.
                    if (String.Equals(((AdsBusConfiguration)config).InputVar, current))
                    {
                        throw new System.ComponentModel.DataAnnotations.ValidationException("The input variable is already in use.");
                    }
                }
            }

            return true;
        }
    }
}
