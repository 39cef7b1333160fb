namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System;
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;

    /// <summary>
    /// The byte validation rule.
    /// </summary>
    public class ByteValidationRule : ValidationRule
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
            Byte myByte = 0;

             // Byte.TryParse accepts only 0 to 255, with surrounding whitespace and a leading sign
             // allowed, so "256" or "-1" fails with the 0–255 range message.
             if(!Byte.TryParse(value.ToString(), out myByte))
                  result = new ValidationResult(false, string.Format(LocalizationManager.GetTranslatedText("InRange"), "0", "255"));

            return result;
        }

        #endregion
    }
}
