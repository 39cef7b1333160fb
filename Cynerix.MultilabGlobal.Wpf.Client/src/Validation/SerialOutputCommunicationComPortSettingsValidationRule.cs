namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System;
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;

    /// <summary>
    /// The serial output communication com port settings validation rule.
    /// </summary>
    public class SerialOutputCommunicationComPortSettingsValidationRule : ValidationRule
    {
        #region Methods

        /// <summary>
        /// Validates the object value.
        /// </summary>
        /// <param name="value">The <see cref="T:System.Object"/> value to validate.</param>
        /// <param name="cultureInfo">The culture of the binding.</param>
        /// <returns>
        /// The <see cref="T:System.Windows.Controls.ValidationResult"/> class.
        /// </returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var result = new ValidationResult(true, null);

            if (value != null && value is bool)
            {
                if (!(bool)value) result = new ValidationResult(false, LocalizationManager.GetTranslatedText("InvalidSerialOutputComPortSetting"));
            }

            return result;
        }

        #endregion
    }
}
