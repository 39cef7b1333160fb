namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;

    /// <summary>
    /// The Modbus RTU stopbits/parity validation rule.
    /// </summary>
    public class ModbusRtuStopbitsParityValidationRule : ValidationRule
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

            // Only a bool false fails. Null or any value that is not a bool passes.
            if (value != null && value is bool)
            {
                if (!(bool)value) result = new ValidationResult(false, LocalizationManager.GetTranslatedText("InvalidModbusRtuStopbitsParity"));
            }

            return result;
        }

        #endregion
    }
}
