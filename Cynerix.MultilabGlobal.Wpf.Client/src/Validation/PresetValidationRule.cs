/*
 * Validates a preset name: blank names are rejected, and when the shared static Presets list has
 * been set, names already in it are rejected too.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;

    /// <summary>
    /// The preset validation rule.
    /// </summary>
    public class PresetValidationRule : ValidationRule
    {
        #region Static Fields

        /// <summary>
        /// Shared by every instance of the rule; it must be assigned before validation for the
        /// duplicate check to run, and a null list turns that check off.
        /// </summary>
        public static List<Cynerix.MultilabGlobal.Service.General.DataEntities.SettingPreset> Presets;

        #endregion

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

            if (value != null)
            {
                // Trim makes whitespace-only input count as empty, so "   " fails.
                if(string.IsNullOrEmpty(value.ToString().Trim()))
                    result = new ValidationResult(false, LocalizationManager.GetTranslatedText("PresetNameCannotBeEmpty"));
                else
                {
                    if (Presets != null)
                    {
                        // The comparison is exact, case-sensitive and on the untrimmed value, so
                        // "Default " or "default" does not match an existing "Default".
                        if (Presets.Where(p => p.Name == (string)value).Count() > 0)
                            result = new ValidationResult(false, LocalizationManager.GetTranslatedText("PresetNameAlreadyExists"));
                    }
                } 
            }

            return result;
        }

        #endregion
    }
}
