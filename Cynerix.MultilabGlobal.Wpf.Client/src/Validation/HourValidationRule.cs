namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;

    /// <summary>
    /// The hour validation rule (00 end 23).
    /// </summary>
    public class HourValidationRule : ValidationRule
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
            // Accepts 0 to 23. A failed parse leaves myInt at 0, which passes the range check, so
            // the earlier invalid result stands. Both failures share one message.
            var result = new ValidationResult(true, null);
            int myInt = 0;

             // int.TryParse allows surrounding whitespace and a leading sign, so " 7" and "+7"
             // pass.
             if(!int.TryParse(value.ToString(), out myInt))
                     result = new ValidationResult(false, this.ValidationErrorString);
             
             if ((myInt < 0) || (myInt > 23))
            {
                    result = new ValidationResult(false, this.ValidationErrorString);
            }
            return result;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets ValidationErrorString.
        /// </summary>
        protected virtual string ValidationErrorString
        {
            // The message is the translated text for the "HH" key.
            get
            {
                return LocalizationManager.GetTranslatedText("HH");
            }
        }
        #endregion
    }
}
