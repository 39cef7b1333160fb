/*
 * Accepts a single character whose code is 0 to 255 and rejects anything else with a translated
 * message. The value is first turned into a char: a char is taken as is, a one-character string
 * gives that character, a two- or three-character string is resolved by
 * ControlChar.FromIdentifier, and other values go through IConvertible or Convert.ToChar. Every
 * failure is raised as an exception whose Message becomes the error text.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System;
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;
    using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;

    /// <summary>
    /// The ASCII character validation rule.
    /// </summary>
    public class AsciiCharacterValidationRule : ValidationRule
    {
        #region Methods

        /// <summary>
        /// The validate.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="cultureInfo">
        /// The culture info.
        /// </param>
        /// <returns>
        /// The <see cref="ValidationResult"/>.
        /// </returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                var result = new ValidationResult(true, null);

                // 1. Determine a corresponding character
                var charValue = '\0';
                if (value is char)
                    charValue = (char)value;
                else if (value is string)
                {
                    var stringValue = (string)value;
                    // Example: "" fails, "A" gives code 65 and passes, and any string of four or
                    // more characters fails with the control-character message.
                    if (stringValue.Length == 0)
                        throw new ArgumentException(LocalizationManager.GetTranslatedText("NoCharacterIsProvided"));
                    else if (stringValue.Length == 1)
                        charValue = stringValue[0];
                    else if (stringValue.Length <= 3)
                        charValue = ControlChar.FromIdentifier(stringValue).Char;
                    else
                        throw new FormatException(LocalizationManager.GetTranslatedText("InvalidControlCharacterProvided"));
                }
                else if (value is IConvertible)
                    charValue = (value as IConvertible).ToChar(cultureInfo);
                else
                    charValue = Convert.ToChar(value);

                // 2. Check ASCII code range
                int code = charValue;
                // Example: 'é' is 233 and passes, while '€' is 8364 and fails.
                if (code < 0 || code > 255)
                    throw new ArgumentOutOfRangeException(LocalizationManager.GetTranslatedText("TheCharacterIsNotASCIIEncoded"));

                // return valid result
                return result;
            }
            catch (Exception ex)
            {
                // Any exception thrown by the conversions above also lands here, and its own
                // message is shown.
                return new ValidationResult(false, ex.Message);
            }
        }

        #endregion
    }
}
