namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    /// <summary>
    /// The sexagecimal validation rule (00 end 59).
    /// </summary>
    public class SexagecimalValidationRule : ValidationRule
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
            // Accepts 0 to 59. A failed parse leaves myInt at 0, which passes the range check, so
            // the earlier invalid result stands.
            var result = new ValidationResult(true, null);
            int myInt = 0;

             if(!int.TryParse(value.ToString(), out myInt))
                     result = new ValidationResult(false, this.ValidationErrorString);

             if ((myInt < 0) || (myInt > 59))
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
            // Virtual, so the minute and second rules supply "mm" and "ss" in place of "?".
            get
            {
                return "?";
            }
        }
        #endregion
    }
}
