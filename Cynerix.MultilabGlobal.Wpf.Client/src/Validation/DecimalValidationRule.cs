/*
 * Checks that a bound value parses as a decimal using the separator from the user's settings, not
 * the culture WPF passes in, and reports a localized message on failure.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Cynerix.iM2.Localization;
using System.Globalization;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    public class DecimalValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value,
            CultureInfo cultureInfo)
        {

             // Comma selects nl-BE, which uses a comma decimal separator; otherwise en-US, with a
             // dot. The entry "UserSettings" must hold a ViewModelUserSettings.
             CultureInfo ci = new CultureInfo(
                ((((App.Current.Properties["UserSettings"]) as ViewModelUserSettings).Model.Separator == Cynerix.MultilabGlobal.Service.General.Enums.DecimalSeparator.Comma) ? "nl-BE" : "en-US"), false);
             ValidationResult returnResult = new ValidationResult(true, null);
             decimal parseResult = new decimal();
             // NumberStyles.Any also accepts group separators, so with en-US "1,5" reads as 15,
             // while with nl-BE it reads as 1.5.
             if (!Decimal.TryParse(value.ToString(), NumberStyles.Any, ci, out parseResult))
             {
                 returnResult = new ValidationResult(false, LocalizationManager.GetTranslatedText("IsDecimalValue"));
             }

            return returnResult;
        }
    }
}
