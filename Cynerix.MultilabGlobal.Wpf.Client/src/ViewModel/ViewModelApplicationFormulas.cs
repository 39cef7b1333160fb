using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>The formulas of the edited set; a formula is edited in WindowApplicationFormula.</summary>
    public class ViewModelApplicationFormulas : ViewModelBase
    {
        private ICommand _editFormulaCommand;

        public ViewModelApplicationFormulas(ViewModelSettingsOverview settingsOverview)
        {
            Model = settingsOverview.Model.ApplicationFormulasModel;
            OwnerModel = Model;
        }

        public ModelApplicationFormulas Model { get; private set; }

        /// <summary>The formula last opened for editing.</summary>
        public ApplicationFormula EditedApplication { get; private set; }

        public ICommand EditFormulaCommand
        {
            get
            {
                // BeginEdit before the window opens lets CancelEdit undo whatever the window
                // changed. Only a true dialog result keeps the edit and marks the set as changed;
                // false or null undo it.
                return _editFormulaCommand ?? (_editFormulaCommand = new RelayCommand<object>(o =>
                {
                    // Execution relies on a selected formula, which CanExecute requires.
                    EditedApplication = Model.SelectedAppliationFormula;
                    EditedApplication.BeginEdit();
                    var window = new WindowApplicationFormula(EditedApplication, Model);
                    if (LightBoxUtils.ShowWindow(window, null) == true)
                    {
                        EditedApplication.EndEdit();
                        Model.HasChanges = true;
                    }
                    else
                        EditedApplication.CancelEdit();
                }, o => Model.SelectedAppliationFormula != null));
            }
        }
    }
}
