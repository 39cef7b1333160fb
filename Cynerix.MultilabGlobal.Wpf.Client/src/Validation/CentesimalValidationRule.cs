namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    /// <summary>
    /// The centesimal validation rule (00 end 99).
    /// </summary>
    public class CentesimalValidationRule : ValidationRule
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
            // Accepts whole numbers from 0 to 99. A failed parse leaves myInt at 0, which passes
            // the range check, so the earlier invalid result is what stands.
            var result = new ValidationResult(true, null);
            int myInt = 0;

             if(!int.TryParse(value.ToString(), out myInt))
                     result = new ValidationResult(false, this.ValidationErrorString);
             
             if ((myInt < 0) || (myInt > 99))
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
            // Virtual, so a derived rule can supply its own message in place of "?".
            get
            {
                return "?";
            }
        }
        #endregion
    }
}
