namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System;
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;

    /// <summary>
    /// The datetime format rule.
    /// </summary>
    public class DatetimeFormatValidationRule : ValidationRule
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
                
                // Check DateTime format
                var dateTimeFormat = value.ToString();
                // Only whether formatting throws matters. The sample date is formatted with the
                // entered pattern and the resulting string is discarded.
                var testDate = new DateTime(2000, 5, 10, 16, 59, 30, 120);
                // A null binding culture falls back to the invariant culture.
                testDate.ToString(dateTimeFormat, cultureInfo != null ? cultureInfo : System.Globalization.CultureInfo.InvariantCulture);
                return result;
            }
            catch
            {
                // Every exception, including a FormatException from the pattern or a null value,
                // gives this same invalid message.
                return new ValidationResult(false, LocalizationManager.GetTranslatedText("DatetimeFormatInvalid"));
            }
        }

        #endregion
    }
}
