namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    /// <summary>
    /// The millesimal validation rule (000 end 999).
    /// </summary>
    public class MillesimalValidationRule : ValidationRule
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
            // Accepts whole numbers from 0 to 999. A failed parse leaves myInt at 0, which passes
            // the range check, so the earlier invalid result is what stands.
            var result = new ValidationResult(true, null);
            int myInt = 0;

             if(!int.TryParse(value.ToString(), out myInt))
                     result = new ValidationResult(false, this.ValidationErrorString);
             
             if ((myInt < 0) || (myInt > 999))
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
            // Virtual, so derived rules such as MillisecondsInSecondsValidationRule supply their
            // own message.
            get
            {
                return "?";
            }
        }
        #endregion
    }
}
