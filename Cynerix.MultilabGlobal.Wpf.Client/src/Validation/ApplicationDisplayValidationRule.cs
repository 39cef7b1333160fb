/*
 * Rejects choosing the same display variable in two of six drop-down boxes. The selected value is
 * compared by ID with the entries at the other five positions of a shared static list, and ID -1
 * never counts as a duplicate.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.Validation
{
    public class ApplicationDisplayValidationRule : ValidationRule
    {

        /// <summary>
        /// Because the list is static, every instance of the rule reads the same one. It must hold
        /// at least six entries before validation runs; a null list makes every value valid.
        /// </summary>
        public static class ApplicationDisplayValidationContext
        {
            public static System.Collections.Generic.List<DisplayVariableType> DisplayValuesList
            {
                get { return _displayValuesList; }
                set { _displayValuesList = value; }
            }
            static List<DisplayVariableType> _displayValuesList;
        }

        public int CurrentDropBoxIdx { get; set; }

        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            System.Windows.Controls.ValidationResult result = new System.Windows.Controls.ValidationResult(true, null);
            DisplayVariableType selectedValue = (DisplayVariableType)value;

            if (ApplicationDisplayValidationContext.DisplayValuesList != null)
            {
                // For CurrentDropBoxIdx 2, positions 0, 1, 3, 4 and 5 are checked.
                List<int> indexList = new List<int> { 0, 1, 2, 3, 4, 5 };
                indexList.Remove(CurrentDropBoxIdx);

                indexList.ForEach(
                    index =>
                    {
                        if (ApplicationDisplayValidationContext.DisplayValuesList[index].ID == selectedValue.ID &&
                            !(selectedValue.ID == -1))
                            result = new System.Windows.Controls.ValidationResult(false, LocalizationManager.GetTranslatedText("DuplicateSelection"));
                    }
                        );
            }
            return result;
        }
    }

}
