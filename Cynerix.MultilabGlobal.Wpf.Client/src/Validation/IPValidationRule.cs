namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;

    /// <summary>
    /// The IP address part validation rule.
    /// </summary>
    public class IPValidationRule : ValidationRule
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
            // Checks one part of an IP address, a whole number from 0 to 255. A failed parse
            // leaves myInt at 0, which passes the range check, so the earlier invalid result
            // stands.
            var result = new ValidationResult(true, null);
            int myInt = 0;

             // int.TryParse accepts surrounding whitespace and a leading sign, so " 10" and "+10"
             // pass.
             if(!int.TryParse(value.ToString(), out myInt))
                     result = new ValidationResult(false, this.ValidationErrorString);
             
             if ((myInt < 0) || (myInt > 255))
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
            get
            {
                return LocalizationManager.GetTranslatedText("InvalidIPValue");
            }
        }
        #endregion
    }
}
