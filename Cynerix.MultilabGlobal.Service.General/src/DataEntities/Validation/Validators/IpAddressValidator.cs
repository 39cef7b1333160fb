using System.Linq;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Validators
{
    /// <summary>
    /// Accepts dotted IPv4 text only, with exactly four parts, each parsing as a byte (0 to 255).
    /// </summary>
    public class IpAddressValidator
    {
        public string Validate(string value, DataEntityBase instance, IsIpAddress attribute)
        {
            // Empty values pass here, so a required field needs a separate null check.
            if (string.IsNullOrEmpty(value)) // the attribute added extra to a field is used to check against NULL values
                return null;

            if (IsValid(value))
                return null;

            return string.Format(LocalizationManager.GetTranslatedText("NotAValidIpAddress")/*Value is not a valid IpAddress*/);
        }

        private static bool IsValid(string value)
        {
            string[] ipValues = value.Split('.');

            if (ipValues.Length != 4)
                return false;

            // Because byte.TryParse is used, "256" or an empty part such as in "1..2.3" fails.
            // Leading zeros such as "010" still pass.
            return ipValues.All(r =>
            {
                byte tempForParsing;
                return byte.TryParse(r, out tempForParsing);
            });
        }
    }
}
