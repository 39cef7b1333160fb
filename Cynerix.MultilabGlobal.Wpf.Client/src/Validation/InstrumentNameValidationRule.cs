namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// The Instrument Name validation rule.
    /// </summary>
    public class InstrumentNameValidationRule : ValidationRule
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
            var result = new ValidationResult(true, null);

            // A null value passes.
            if (value != null)
            {
                //  ^[a-zA-Z0-9_]+$           -- letters, numbers and _ 
                const string pattern = "^[a-zA-Z0-9_]+$";
                 // The pattern needs at least one character and allows only ASCII letters, digits
                 // and underscore, so an empty name, a space or an accented letter fails.
                 if (!Regex.IsMatch(value.ToString(), pattern))
                 {
                     result = new ValidationResult(false, LocalizationManager.GetTranslatedText("InvalidInstrumentName"));
                 }
            }

            return result;
        }

        #endregion
    }
}
