/*
 * Reuses the 0 to 59 check of SexagecimalValidationRule, replacing only its error text with "mm".
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    public class MinutesInHourValidationRule : SexagecimalValidationRule
    {
        #region Properties

        protected override string ValidationErrorString
        {
            get
            {
                return "mm";
            }
        }

        #endregion
    }
}
