/*
 * Rejects a server port that appears in the list from Utils.GetUnavailableServerSetupPorts, which
 * is fetched anew on each validation.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Collections.Generic;
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;
    using Cynerix.MultilabGlobal.Service.General.Utils;

    internal class ServerPortValidationRule : ValidationRule
    {
        #region Methods

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            List<int> blockedPorts = Utils.GetUnavailableServerSetupPorts();
            // -1 marks a value that is neither an int nor a parsable string; such values skip the
            // check and pass, so "abc" is valid here while "8080" fails only if 8080 is in the
            // blocked list.
            int port = -1;

            if (value is string)
            {
                if (!int.TryParse((string)value, out port))
                    port = -1;
            }
            else if (value is int) port = (int)value;

            if ((port != -1) && blockedPorts.Exists(x => x == port))
                return new ValidationResult(false, LocalizationManager.GetTranslatedText("SelectedServerPortReserved"));
            else return new ValidationResult(true, null);
        }

        #endregion
    }
}
