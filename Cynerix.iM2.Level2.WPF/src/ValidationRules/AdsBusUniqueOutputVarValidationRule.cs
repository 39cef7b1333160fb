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
    /// Rejects an output variable that another live ADS bus link already uses.
    /// </summary>
    public class AdsBusUniqueOutputVarValidationRule : ValidationRuleBase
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
            return "The ads bus must have a unique output variable.";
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

            // The rule passes when it is not wired up or when the link is not an ADS bus.
            if (DataSource == null || Current == null || !(Current is AdsBusConfiguration))
            {
                return true;
            }

            foreach (PhysicalConfiguration config in DataSource)
            {
                // Ignores this link and links marked Deleted.
                if (!ReferenceEquals(config, Current) && config.ChangeTracker.State != ObjectState.Deleted && config is AdsBusConfiguration)
                {
                    // Exact, case-sensitive match, so names that differ only in case or spacing
                    // pass.
                    if (String.Equals(((AdsBusConfiguration)config).OutputVar, current))
                    {
                        throw new System.ComponentModel.DataAnnotations.ValidationException("The output variable is already in use.");
                    }
                }
            }

            return true;
        }
    }
}
