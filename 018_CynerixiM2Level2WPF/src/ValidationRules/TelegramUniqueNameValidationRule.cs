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
    /// Rejects a telegram name that another telegram that is not deleted already uses (trimmed, ignoring case).
    /// </summary>
    public class TelegramUniqueNameValidationRule : ValidationRuleBase
    {
        /// <summary>
        /// The current telegram. Required.
        /// </summary>
        public Telegram Current { get; set; }

        /// <summary>
        /// The data source with the telegrams. Required.
        /// </summary>
        public ObservableCollection<Telegram> DataSource { get; set; }

        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            if (!(value is String))
            {
                throw new ArgumentException("The value must be of type String.", "value");
            }

            if (DataSource == null || Current == null)
            {
                return true;
            }

            if (DataSource.Any(telegram => !ReferenceEquals(telegram, Current) && telegram.ChangeTracker.State != ObjectState.Deleted
                && String.Equals(telegram.Name?.Trim(), ((string)value).Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                throw new ValidationException("The name is already in use.");
            }

            return true;
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The telegram must have a unique name.";
        }
    }
}
