using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Service;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// The formulas of the edited set as editable application formulas (the page writes them back
    /// into SettingsDetails.Formulas on save).
    /// </summary>
    public class ModelApplicationFormulas : ModelBase
    {
        private ApplicationFormula _selectedAppliationFormula;

        public ModelApplicationFormulas(SettingsDetails settingsDetails)
        {
            // A null Formulas gives an empty collection, never a null one.
            ApplicationFormulas = new ObservableCollection<ApplicationFormula>(
                (settingsDetails.Formulas ?? Enumerable.Empty<Formula>()).Select(ToApplicationFormula));
            // This is cleared after filling, so loading the set does not count as an edit.
            HasChanges = false;
        }

        public ObservableCollection<ApplicationFormula> ApplicationFormulas { get; private set; }

        public ApplicationFormula SelectedAppliationFormula
        {
            get { return _selectedAppliationFormula; }
            set
            {
                _selectedAppliationFormula = value;
                OnPropertyChanged("SelectedAppliationFormula");
            }
        }

        private static ApplicationFormula ToApplicationFormula(Formula formula)
        {
            var applicationFormula = new ApplicationFormula
            {
                Name = formula.EvaluationType != null ? formula.EvaluationType.Name : formula.Name,
                DisplayName = formula.DisplayName,
                Expression = formula.FormulaString,
                Unit = formula.Unit != null ? formula.Unit.Abbreviation : null,
                Precision = formula.NumberOfDecimals,
                EvaluationTypeId = formula.EvaluationTypeId,
                Application = (ServiceCache.CurrentApplicationFormulaTypes ?? Enumerable.Empty<ApplicationFormulaType>())
                    .FirstOrDefault(t => t.ApplicationFormulaTypeId == formula.ApplicationFormulaTypeId)
            };
            // This resets any change flag the setters above may have raised, so a freshly
            // converted formula starts unchanged.
            applicationFormula.HasChanges = false;
            return applicationFormula;
        }
    }
}
