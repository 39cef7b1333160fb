using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Validators
{
    /// <summary>
    /// Class that handles does the validation for a required field.
    /// </summary>
    public class RequiredValidator
    {
        /// <summary>
        /// Validates the value against the set rules.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="att">The attribute.</param>
        /// <returns></returns>
        public string Validate(string value, IsRequired att)
        {
            // Both null and empty strings count as missing; any other string, including
            // whitespace, passes and yields an empty result.
            if (string.IsNullOrEmpty(value))
            {
                // A message set on the attribute always wins over the localized default.
                if (!string.IsNullOrEmpty(att.ErrorMessage))
                {
                    return att.ErrorMessage;
                }

                // If looking up the "Required" key throws, the text for the second key is returned
                // instead; an exception from that second lookup is not caught.
                try
                {
                    return LocalizationManager.GetTranslatedText("Required");
                }
                catch
                {
                    return LocalizationManager.GetTranslatedText("ValueHasToBeFilledIn");
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Validates the value against the set rules.
        /// </summary>
        /// <param name="value">The object value.</param>
        /// <param name="att">The attribute.</param>
        /// <returns></returns>
        public string Validate(object value, IsRequired att)
        {
            // Only null counts as missing here; default values such as zero or false pass.
            if (value == null)
            {
                if (!string.IsNullOrEmpty(att.ErrorMessage))
                {
                    return att.ErrorMessage;
                }

                try
                {
                    return LocalizationManager.GetTranslatedText("Required");
                }
                catch
                {
                    return LocalizationManager.GetTranslatedText("ValueHasToBeFilledIn");
                }
            }
            return string.Empty;
        }
    }
}
