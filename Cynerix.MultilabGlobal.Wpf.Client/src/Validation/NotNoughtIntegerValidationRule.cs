namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;

    /// <summary>
    /// The not nought integer validation rule.
    /// </summary>
    public class NotNoughtIntegerValidationRule : ValidationRule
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
            // Any parsable non-zero integer passes, negatives included. A failed parse leaves
            // myInt at 0, which this check also rejects, so both failures give the same message.
            var result = new ValidationResult(true, null);
            int myInt = 0;

             if(!int.TryParse(value.ToString(), out myInt))
                     result = new ValidationResult(false, this.ValidationErrorString);
             
             if (myInt == 0)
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
            // Virtual, so a derived rule can replace the message.
            get
            {
                return LocalizationManager.GetTranslatedText("IntegerValueNotNought");
            }
        }
        #endregion
    }
}
