/*
 * Reuses the 0 to 59 check of SexagecimalValidationRule, replacing only its error text with "ss".
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    public class SecondsInMinuteValidationRule : SexagecimalValidationRule
    {
        #region Properties

        protected override string ValidationErrorString
        {
            get
            {
                return "ss";
            }
        }

        #endregion
    }
}
