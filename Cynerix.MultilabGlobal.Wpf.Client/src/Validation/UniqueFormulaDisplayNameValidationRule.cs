/*
 * Checks that a formula display name is non-empty and not already used, running three checks in
 * order and returning on the first failure.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Wpf.Client.Service;
    using System.Linq;

    /// <summary>
    /// The unique formula display name validation rule.
    /// </summary>
    public class UniqueFormulaDisplayNameValidationRule : ValidationRule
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

            // Only an empty string hits this; null does not equal "" and goes on to the later
            // checks.
            if ((value as string) == "")
            {
                result = new ValidationResult(false, LocalizationManager.GetTranslatedText("FormulaDisplayNameEmpty"));
                return result;
            }

            // The clash check against other formulas runs only while a formula is selected;
            // display names match case-insensitively, but only among entries whose ApplicationId
            // equals the selected formula's ApplicationFormulaTypeId.
            if (FormulaNamesContext.ModelApplicationFormulas.SelectedAppliationFormula != null)
            {
                if (FormulaNamesContext.ModelNamesContext.Exists(x =>
                    x.Value.DisplayName.Equals(value as string, System.StringComparison.OrdinalIgnoreCase) &&
                    x.Value.ApplicationId == FormulaNamesContext.ModelApplicationFormulas.SelectedAppliationFormula.Application.ApplicationFormulaTypeId))
                {
                    result = new ValidationResult(false, LocalizationManager.GetTranslatedText("DisplayNameAlreadyUsedByAnotherFormula"));
                    return result;
                }
            }

            // User-defined evaluation types are compared by Description with exact, case-sensitive
            // equality, unlike the check above, so "Flow" and "flow" do not clash here.
            EvaluationTypeEntity entity_evaluation = ServiceCache.EvaluationTypes.FirstOrDefault(item => item.Family == EvaluationFamily.UserDefined && item.Description == (value as string));
            if (entity_evaluation != null)
            {
                result = new ValidationResult(false, LocalizationManager.GetTranslatedText("NameAlreadyInUse"));
                return result;
            }

            return result;
        }

        #endregion
    }
}
