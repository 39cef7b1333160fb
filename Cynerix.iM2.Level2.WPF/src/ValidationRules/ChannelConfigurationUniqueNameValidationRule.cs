using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using System.ComponentModel.DataAnnotations;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    /// <summary>
    /// Rejects a channel name that is already used by another channel that is not deleted.
    /// </summary>
    public class ChannelConfigurationUniqueNameValidationRule : ValidationRuleBase
    {
        #region Properties (Public)

        /// <summary>
        /// The current channel configuration. Required.
        /// </summary>
        public ChannelConfiguration Current
        {
            get;
            set;
        }

        /// <summary>
        /// The data source with the channel configurations. Required.
        /// </summary>
        public ObservableCollection<ChannelConfiguration> DataSource { get; set; }

        #endregion Properties

        #region Methods (Protected)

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

            if (DataSource == null || Current == null)
            {
                return true;
            }

            foreach (ChannelConfiguration config in DataSource)
            {
                // Names are trimmed and compared ignoring case, so " Temp" and "temp" count as the
                // same name.
                if (!ReferenceEquals(config, Current) && String.Equals(CanonicalizeString(config.Name), CanonicalizeString(current), StringComparison.OrdinalIgnoreCase)
                    && config.ChangeTracker.State != ObjectState.Deleted)
                {
                    throw new ValidationException("The name is already in use.");
                }
            }

            return true;
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The channel configuration must have a unique name.";
        }

        private static string CanonicalizeString(string target)
        {
            // A null name stays null, and two nulls count as equal.
            return target?.Trim();
        }

        #endregion Methods
    }
}
