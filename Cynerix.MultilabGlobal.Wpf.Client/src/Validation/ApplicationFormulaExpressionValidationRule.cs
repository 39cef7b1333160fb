/*
 * Checks a formula expression typed into a WPF binding in three stages: it parses the parameters
 * of the currently edited formula, builds the list of identifiers the expression may refer to, and
 * runs the syntax check against that list. The identifier sources are all shared static state:
 * FormulaNamesContext, the "SettingDetails" application property, and the digital and register
 * input singletons. That context must be filled before the binding validates. Any exception from
 * the stages becomes a localized message chosen by ExpressionExceptions.GetResult, with GetData
 * pulling details such as the offending parameter out of the exception's Data.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;

    using Cynerix.iM2.Localization;
    using Cynerix.MultilabGlobal.Expressions.Extensions;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.DigitalInputVariables;
    using Cynerix.MultilabGlobal.Service.General.Utils;
    using Cynerix.MultilabGlobal.Wpf.Client.Service;

    /// <summary>
    /// The application formula expression validation rule.
    /// </summary>
    public class ApplicationFormulaExpressionValidationRule : ValidationRule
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
            ApplicationFormula formula;
            List<string> formulaIdentifiers;
            // Reading the context happens inside the try, so an unset context or missing edited
            // formula ends up as a failed result with a translated message instead of an exception
            // escaping the binding.
            try
            {
                // 0. Prepare valid parameter identifiers
                formula = FormulaNamesContext.CurrentEditedFormula;
                formulaIdentifiers = FormulaNamesContext.AppTypeFormulas;

                // 1. Check for valid formula formats
                new ExpressionEvaluator().ParseParameters(new KeyValuePair<string, string>(formula.Name, value as string));

                // 2. Check parameters for valid identifiers
                formulaIdentifiers = formulaIdentifiers.Concat(Utils.GetAvailableValuesByApplicationFormulaTypeId(App.Current.Properties["SettingDetails"] as SettingsDetails, formula.Application.ApplicationFormulaTypeId).Where(v => !v.IsFormulaType).Select(v => v.UniqueName).ToList()).ToList();
                // Concat followed by ToList on the previous line built a fresh list, so these
                // AddRange calls extend only this local copy and leave
                // FormulaNamesContext.AppTypeFormulas unchanged between validations.
                formulaIdentifiers.AddRange(DigitalInputInfo.Instance.GetAvailableKeys());
                formulaIdentifiers.AddRange(RegisterInputVariables.Instance.GetAvailableKeys());

                // 3. Actually evaluate formula string for its syntax
                ExpressionAPI.ValidateExpressionSyntax(
                    value as string,
                    formulaIdentifiers,
                    FormulaNamesContext.ModelApplicationFormulas.SelectedAppliationFormula.Application.Name);
                // Reached only when both the parameter parse and the syntax check return without
                // throwing; errors are signalled purely by exceptions.
                return new ValidationResult(true, null);
            }
            catch (Exception ex)
            {
                // ex.Message is only a starting value: every case of the switch, default included,
                // replaces it, so the returned message is always a translated string.
                string message = ex.Message;
                var result = ExpressionExceptions.GetResult(ex);
                switch (result)
                {
                    // Even a Success classification arrives here through an exception, so the
                    // value is still reported invalid, with the OK text as its message.
                    case ExpressionExceptionResult.Success:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationOK");
                        break;
                    case ExpressionExceptionResult.ArgumentNull:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationArgumentNull", ex.Message);
                        break;
                    case ExpressionExceptionResult.UnexpectedParameters:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationParametersNotAllowed");
                        break;
                    case ExpressionExceptionResult.InvalidNaming:
                        // GetData yields null when the exception has no such key or holds another
                        // type, and the translated text is then given a null argument.
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationInvalidParameter", GetData<string>(ex, "Parameter"), GetData<string>(ex, "Application"));
                        break;
                    case ExpressionExceptionResult.EvaluationFailure:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationEvaluationFailure");
                        break;
                    case ExpressionExceptionResult.MissingParameter:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationMissingParameter", GetData<string>(ex, "Parameter"));
                        break;
                    case ExpressionExceptionResult.MissingParameterValue:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationMissingParameterValue", GetData<string>(ex, "Parameter"));
                        break;
                    case ExpressionExceptionResult.InvalidFormat:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationInvalidExpressionFormat");
                        break;
                    case ExpressionExceptionResult.SelfReference:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationReferenceSelf");
                        break;
                    case ExpressionExceptionResult.InvalidParameterSyntax:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationInvalidParameterSyntax");
                        break;
                    case ExpressionExceptionResult.InvalidCast:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationInvalidCast");
                        break;
                    case ExpressionExceptionResult.ValidationFailure:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationValidationFailure", ex.Message);
                        break;
                    default:
                        message = LocalizationManager.GetTranslatedText("ExpressionValidationUnspecified", ex.Message);
                        break;
                }

                // Every classified failure, and any result not listed above through default,
                // returns false so the binding marks the field invalid.
                return new ValidationResult(false, message);
            }
        }

        /// <summary>
        /// Reads a detail stored in Exception.Data under the given key; any failure, such as a cast
        /// to the wrong type, yields default(T), which is null for string, so the helper itself
        /// never throws.
        /// </summary>
        private static T GetData<T>(Exception exception, string key)
        {
            try
            {
                return (T)exception.Data[key];
            }
            catch
            {
                return default(T);
            }
        }
        #endregion
    }
}
