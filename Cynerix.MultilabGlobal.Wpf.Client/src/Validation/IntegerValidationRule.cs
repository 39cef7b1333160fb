/*
 * Accepts a bound value only if its text parses as an Int32, and reports "?" as the error content
 * otherwise.
 */
using System;
using System.Windows.Controls;
using Cynerix.iM2.Localization;
using System.Globalization;

namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    public class IntegerValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value,
            CultureInfo cultureInfo)
        {
            ValidationResult returnResult = new ValidationResult(true, null);

            int parseResult = 0;
            // This overload uses the current culture and integer style only, so "1.0", "1,000" and
            // values beyond the Int32 range all fail.
            if (!Int32.TryParse(value.ToString(), out parseResult))
            {
                returnResult = new ValidationResult(false, "?");
            }
            
            return returnResult;
        }
    }
}
