/*
 * Checks a new formula name against each source of names an expression can reference, then checks
 * its characters. Empty names return at once, as do names already taken by digital inputs,
 * register inputs or ModelNamesContext keys, all compared case-insensitively. Names of
 * user-defined evaluation types, matched exactly, also return at once. Only after these are
 * characters checked: letters, digits and underscore are allowed, and a name of digits alone is
 * rejected.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.DigitalInputVariables;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Wpf.Client.Service;
    using System.Linq;
    using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;

    /// <summary>
    /// The unique formula name validation rule.
    /// </summary>
    public class UniqueFormulaNameValidationRule : ValidationRule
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

            // Handle problems
            if ((value as string) == "")
            {
                result = new ValidationResult(false, LocalizationManager.GetTranslatedText("FormulaNameEmpty"));
                return result;
            }

            if (DigitalInputInfo.Instance.GetAvailableKeys().Exists(x => x.Equals(value as string, System.StringComparison.OrdinalIgnoreCase)))
            {
                result = new ValidationResult(false, LocalizationManager.GetTranslatedText("NameAlreadyInUse"));
                return result;
            }

            if (RegisterInputVariables.Instance.GetAvailableKeys().FirstOrDefault(k => k.Equals(value as string, System.StringComparison.OrdinalIgnoreCase)) != null)
            {
                result = new ValidationResult(false, LocalizationManager.GetTranslatedText("NameAlreadyInUse"));
                return result;
            }

            if (FormulaNamesContext.ModelNamesContext.Exists(x => 
                x.Key.Equals(value as string, System.StringComparison.OrdinalIgnoreCase)))
            {
                result = new ValidationResult(false, LocalizationManager.GetTranslatedText("NameAlreadyInUse"));
                return result;
            }

            //  Check if formula name is already in use 
            EvaluationTypeEntity entity_evaluation = ServiceCache.EvaluationTypes.FirstOrDefault(item => item.Family == EvaluationFamily.UserDefined && item.Name == (value as string));
            // Unlike the checks above, this one is case-sensitive, so a name differing only in
            // case from a user-defined evaluation type passes.
            if (entity_evaluation != null)
            {
                result = new ValidationResult(false, LocalizationManager.GetTranslatedText("NameAlreadyInUse"));
                return result;
            }

            //  Check for valid name characters
            bool allDigit = true;
            string temp = value as string;
            // The loop does not stop at a bad character, so when there are several the message
            // names the last one; "a-b c" reports <space>.
            for (int i = 0; i < temp.Length; i++)
            {
                char c = temp[i];
                if (!char.IsLetterOrDigit(c) && c != '_')
                    result = new ValidationResult(false, LocalizationManager.GetTranslatedText("InvalidCharacter") + ": " + ConvertToDisplayChar(c));
                // char.IsLetter accepts any Unicode letter, not only ASCII, and IsLetterOrDigit
                // above does the same, so "é1" is a valid name.
                if (char.IsLetter(c) || c == '_')
                    allDigit = false;
            }

            // Checked after the loop, so it overrides an invalid-character message: "1-2" has no
            // letter or underscore and is reported as digits only.
            if (allDigit)
            result = new ValidationResult(false, LocalizationManager.GetTranslatedText("NameCannotContainOnlyDigits"));

            return result;
        }

        private static string ConvertToDisplayChar(char ch)
        {
            // Control characters are shown by their ControlChar identifier and a space as <space>,
            // so invisible input still yields a readable message.
            if (char.IsControl(ch)) return (new ControlChar(ch)).Identifier;
            else if (ch == ' ') return "<space>";
            else return ch.ToString();
        }
        #endregion
    }
}
