namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    /// <summary>
    /// The strict positive integer validation rule.
    /// </summary>
    public class StrictPositiveIntegerValidationRule : ValidationRule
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
            // Only whole numbers above 0 pass. A failed parse leaves myInt at 0, which the second
            // check also rejects, so both failures give the message "?".
            var result = new ValidationResult(true, null);
            int myInt = 0;

             if(!int.TryParse(value.ToString(), out myInt))
                 result = new ValidationResult(false, "?");
             
             if (!(myInt > 0))
             {
                 result = new ValidationResult(false, "?");
             }
            return result;
        }
        #endregion
    }
}
