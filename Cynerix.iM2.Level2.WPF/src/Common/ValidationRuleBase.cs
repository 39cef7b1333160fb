/*
 * Base ValidationRule that reduces validation to a Boolean OnValidate and turns the result into a
 * ValidationResult with a message. A set ErrorMessage takes precedence; otherwise the default text
 * is used, or the exception's message when OnValidate throws.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Cynerix.iM2.Level2.WPF.Common
{
    public abstract class ValidationRuleBase : ValidationRule
    {
        public string ErrorMessage
        {
            get;
            set; 
        }

        protected abstract Boolean OnValidate(Object value, CultureInfo cultureInfo);
        protected virtual String ProvideDefaultErrorMessage()
        {
            return "The validation rule did not pass.";
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = null;

            try
            {
                var isValid = OnValidate(value, cultureInfo);                
                result = new ValidationResult(isValid, isValid ? null : (this.ErrorMessage ?? ProvideDefaultErrorMessage()));
            }
            catch (Exception ex)
            {
                // An exception counts as a failure instead of reaching the binding engine.
                result = new ValidationResult(false, this.ErrorMessage ?? ex.Message);
            }

            return result;
        }
    }
}
