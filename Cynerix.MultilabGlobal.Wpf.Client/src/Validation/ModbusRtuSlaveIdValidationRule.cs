namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;

    /// <summary>
    /// The Modbus RTU slave id validation rule.
    /// </summary>
    public class ModbusRtuSlaveIdValidationRule : ValidationRule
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

            // A null value passes.
            if (value != null)
            {
                // The value is converted with the binding culture. Only ids 1 to 247 pass, so 0
                // and 248 fail.
                int slaveId;
                try
                {
                    slaveId = (value as System.IConvertible).ToInt32(cultureInfo);
                }
                catch (System.FormatException)
                {
                    slaveId = 0;
                }

                if ((slaveId < 1) || (slaveId > 247))
                {
                    result = new ValidationResult(false, LocalizationManager.GetTranslatedText("InvalidModbusRtuSlaveId"));
                }
            }

            return result;
        }

        #endregion
    }
}
