/*
 * Validates a bound format string against the available parameter names by passing both to a
 * FormattableTelegramValidator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    public class FormattedStringValidationRule : ValidationRuleBase
    {
        #region Properties (Public)

        public IEnumerable<string> Parameters { get; set; }

        #endregion Properties

        #region Methods (Protected)
        protected override bool OnValidate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A null value also fails this test and throws.
            if (!(value is string))
            {
                throw new ArgumentException("The value must be of type String.", "value");
            }
            
            // With no parameter list there is nothing to check against, so any string passes.
            if (Parameters == null)
            {
                return true;
            }

			FormattableTelegramValidator validator = new FormattableTelegramValidator();
            // The result is returned as is, so false marks the value invalid instead of a thrown
            // exception.
            return validator.IsValid((string)value, Parameters.ToArray());
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The format is inconsistent with the available parameters.";
        }

        #endregion Methods
    }
}
