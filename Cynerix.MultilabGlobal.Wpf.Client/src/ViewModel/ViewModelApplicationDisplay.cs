/*
 * Edits how one application of a settings set is displayed: which display variables fill its
 * slots, its evaluation links and its chart. The constructor and Reinitialize read the owner's
 * currently edited application, fill the slot list and the list of selectable values, and snapshot
 * both slots and evaluation links into backup lists. SaveCommand commits through the configuration
 * model and then merges the display settings into the set's evaluation links. SaveEditLogic(false)
 * instead cancels the pending edits and rebuilds slots and links from those backups.
 * EditSelectionCommand opens a formula editor for the chosen display variable, and BackNavURI
 * picks the page to return to from the application type.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;
    using Cynerix.iM2.Localization;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Wpf.Client.Assets;
    using Cynerix.MultilabGlobal.Wpf.Client.Model;
    using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
    using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
    using Cynerix.MultilabGlobal.Winforms.Controls;
    using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
    using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
    using Cynerix.MultilabGlobal.Wpf.Client.Classes;
    using Cynerix.MultilabGlobal.Wpf.Client.Properties;
    using Cynerix.MultilabGlobal.Wpf.Client.Validation;
    using Cynerix.MultilabGlobal.Service.General.Utils;

    /// <summary>
    /// Muliti purpose viewmodel for multiple Application Types
    /// </summary>
    public class ViewModelApplicationDisplay : ViewModelBase
    {
        #region Fields

        /// <summary>
        ///  _viewModelChart
        /// </summary>
        private ViewModelChart _viewModelChart = null;

        /// <summary>
        /// private Property for testing wether we use drag &amp; drop
        /// </summary>
        #pragma warning disable
        private bool _isNotDDL = true;
        #pragma warning restore

        /// <summary>
        /// Command for editing the selecting application display variable.
        /// </summary>
        private ICommand _editSelection;
        /// <summary>
        /// Save command
        /// </summary>
        private ICommand _saveCommand;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ModelApplicationDisplay
        /// </summary>
        public ModelApplicationDisplay2 Model { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelApplicationDisplay" /> class.
        /// .
        /// </summary>
        /// <param name="ownerModel">The owner model.</param>
        /// <param name="chart">The chart.</param>
        /// <param name="applicationDisplayConfiguration">The application display configuration.</param>
        public ViewModelApplicationDisplay(object ownerModel, Chart chart, ApplicationDisplayConfiguration applicationDisplayConfiguration)
        {
            // The owner must be a ModelSettingsOverview with a current edited application; with
            // anything else the "as" casts below yield null and the constructor throws a
            // NullReferenceException.
            this.OwnerModel = ownerModel;
            this._viewModelChart = new ViewModelChart(chart);
            
            ApplicationDetails edited = (OwnerModel as ModelSettingsOverview).CurrentEditedApplication;

            // The configuration model gets the edited application, the incoming configuration and
            // the same chart that was wrapped in the chart view model above.
            this.Model = new ModelApplicationDisplay2(edited, applicationDisplayConfiguration, chart);

            this.ModelApplicationDisplay = (OwnerModel as ModelSettingsOverview).CurrentEditedApplication.ModelAppDisplay;
            this.AvailableDisplayValues = new List<DisplayVariableType>();

            // A blank entry is added first, so the selectable values always contain one empty
            // choice besides those returned for the application type.
            this.AvailableDisplayValues.Add(new DisplayVariableType());
            foreach (DisplayVariableType item in Utils.GetAvailableDisplayValuesByApplicationTypeId((OwnerModel as ModelSettingsOverview).SettingsDetails, (OwnerModel as ModelSettingsOverview).CurrentEditedApplication.ApplicationTypeId))
            {
                this.AvailableDisplayValues.Add(item);

                // Each slot whose ID matches an available item is replaced by that item, so the
                // slot and the selectable list hold the same entry; slots with no match keep their
                // current value.
                for (int i = 0; i < ModelApplicationDisplay.DisplayValues.Count; i++)
                {
                    if (ModelApplicationDisplay.DisplayValues[i].ID == item.ID)
                    {
                        ModelApplicationDisplay.DisplayValues[i] = item;
                    }
                }
            }

            // Pads the slots up to six blank entries; with two configured values, four blanks are
            // added, and with six or more the loop does not run.
            for (int i = this.ModelApplicationDisplay.DisplayValues.Count; i < 6; i++)
            {
                this.ModelApplicationDisplay.DisplayValues.Add(new DisplayVariableType());
            }

            // The backup is taken after matching and padding, so a cancel restores the full set of
            // six or more slots as they stood when editing began.
            this.ModelApplicationDisplay.BackupDisplayValues = new List<DisplayVariableType>();
            this.ModelApplicationDisplay.DisplayValues.ForEach(v => this.ModelApplicationDisplay.BackupDisplayValues.Add(new DisplayVariableType(v)));

            // Sorting builds a new list by DisplayName, so the blank entry ends up wherever its
            // name sorts, and any reference to the earlier list no longer matches this property.
            this.AvailableDisplayValues = this.AvailableDisplayValues.OrderBy(x => x.DisplayName).ToList<DisplayVariableType>();

            ModelApplicationDisplay.BackupEvaluationTypeList = new List<EvaluationLink>();
            // Each link is cloned into the backup before BeginEdit, so the backup holds the values
            // from before any edit.
            ModelApplicationDisplay.EvaluationTypeList.ToList().ForEach(v => ModelApplicationDisplay.BackupEvaluationTypeList.Add((EvaluationLink)v.Clone()) );
            ModelApplicationDisplay.EvaluationTypeList.ToList().ForEach(v => v.BeginEdit());
        }

        /// <summary>
        /// Gets or sets the ViewModelChart
        /// </summary>
        /// <value>
        /// The ViewModelChart
        /// </value>
        public ViewModelChart ViewModelChart
        {
            // The setter raises a change notification only when a different instance is assigned.
            get { return _viewModelChart; }
            set
            {
                if (_viewModelChart != value)
                {
                    _viewModelChart = value;
                    OnPropertyChanged(() => this.ViewModelChart);
                }
            }
        }

        /// <summary>
        /// Gets or sets the model for the evaluation types
        /// </summary>
        public ModelApplicationDisplay ModelApplicationDisplay { get; set; }


        /// <summary>
        /// private Property for testing wether we use drag &amp; drop
        /// </summary>
        public bool IsNotDDl
        {
            // The setter raises a change notification only when the value actually changes.
            get { return _isNotDDL; }
            set
            {
                if (_isNotDDL != value)
                {
                    _isNotDDL = value;
                    OnPropertyChanged(() => IsNotDDl);
                }
            }
        }

        /// <summary>
        /// Gets or sets the available display values.
        /// </summary>
        /// <value>
        /// The available display values.
        /// </value>
        public List<DisplayVariableType> AvailableDisplayValues { get; set; }
        /// <summary>
        /// Gets the name of the view model edited application.
        /// </summary>
        /// <value>
        /// The name of the view model edited application.
        /// </value>
        public string ViewModelEditedApplicationName
        {
            get
            {
                // The result is the translated description of the edited application followed by
                // the lowercased "configuration" resource text; with no edited application, the
                // unknown-configuration text is used instead.
                if ((OwnerModel as ModelSettingsOverview).CurrentEditedApplication != null)
                    return LocalizationManager.GetTranslatedText((OwnerModel as ModelSettingsOverview).CurrentEditedApplication.Description) + " " + Resources.Configuration.ToLower();
                else return Resources.Unknownappconfiguration;
            }
        }
        /// <summary>
        /// Gets the edited application.
        /// </summary>
        /// <value>
        /// The edited application.
        /// </value>
        public ApplicationDetails EditedApplication
        {
            get
            {
                // Returns the owner's current edited application, or null when there is none.
                if ((OwnerModel as ModelSettingsOverview).CurrentEditedApplication != null)
                    return (OwnerModel as ModelSettingsOverview).CurrentEditedApplication;
                else return null;
            }
        }
        /// <summary>
        /// Gets the edit selection command.
        /// </summary>
        /// <value>
        /// The edit selection command.
        /// </value>
        public ICommand EditSelectionCommand
        {
            get
            {
                // The command is created on the first read and the same instance is returned after
                // that.
                if (_editSelection == null)
                {
                    _editSelection = new RelayCommand<Object>(o =>
                    {
                        EditFormula(o);
                    });
                }
                return _editSelection;
            }
        }
        /// <summary>
        /// Edits the formula
        /// wendet die Formel an
        /// </summary>
        /// <param name="o">The o.</param>
        private void EditFormula(Object o)
        {
            // The parameter must be a DisplayVariableType, and the formula is found by matching
            // its UniqueName against formula names; when no formula matches, nothing happens.
            ApplicationFormula formula = FormulaNamesContext.ModelApplicationFormulas.ApplicationFormulas.Where(x => x.Name == (o as DisplayVariableType).UniqueName).FirstOrDefault();
            if (formula != null)
            {
                // The matched formula becomes the selected one, which the dialog edits.
                FormulaNamesContext.ModelApplicationFormulas.SelectedAppliationFormula = formula;
                // BeginEdit runs before the dialog opens, so the dialog's changes can be rolled
                // back.
                FormulaNamesContext.ModelApplicationFormulas.SelectedAppliationFormula.BeginEdit();
                var applicationFormulaEdit = new WindowApplicationFormula(FormulaNamesContext.ModelApplicationFormulas.SelectedAppliationFormula, FormulaNamesContext.ModelApplicationFormulas, EnablePartialEditing: true);
                LightBoxUtils.ShowWindowRelative(applicationFormulaEdit, null);

                // Only an explicit false result rolls the formula back; any other result ends the
                // edit and marks the display model as changed.
                if (applicationFormulaEdit.DialogResult == false)
                {
                    FormulaNamesContext.ModelApplicationFormulas.SelectedAppliationFormula.CancelEdit();
                }
                else
                {
                    FormulaNamesContext.ModelApplicationFormulas.SelectedAppliationFormula.EndEdit();
                    // Setting HasChanges makes the save command executable, even if nothing else
                    // in the display changed.
                    ModelApplicationDisplay.HasChanges = true;
                }
            }
        }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>
        /// The save command.
        /// </value>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // The save command can run only when the display model, any evaluation link,
                    // any display slot or the configuration model reports changes, and there are
                    // no validation errors.
                    _saveCommand = new RelayCommand<object>(
                        (o) =>
                        {
                            // The working configuration is accepted into the original before the
                            // merge, so the saved state matches what the user edited.
                            this.Model.ApplicationDisplayConfigurationOriginal.AcceptChanges(this.Model.ApplicationDisplayConfiguration);
                            SaveEditLogic(true);
                        },
                        (o) => ((ModelApplicationDisplay.HasChanges
                        || ModelApplicationDisplay.EvaluationTypeList.Where(x => x.HasChanges).Count() > 0
                        || ModelApplicationDisplay.DisplayValues.Where(x => x.HasChanges).Count() > 0 || this.Model.HasChanges))
                        && HasValidationErrors == false);
                }
                return _saveCommand;
            }
        }

        #region Methods

        /// <summary>
        /// Saves the edit logic
        /// </summary>
        /// <param name="userReply">true, if the user has confirmed the changes; otherwise, false</param>
        public void SaveEditLogic(Boolean userReply)
        {
            // Both branches reach the set under edit through
            // SettingEditor.CurrentEditedSetViewModel rather than through this view model's
            // OwnerModel.
            if (userReply)
            {
                // Replaces the evaluation links at the edited application's Place index with the
                // result of merging its display settings into the current links for that
                // application type.
                SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.Place] = SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.Place], SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ApplicationTypeId);
            }
            else
            {
                Model.CancelEdit();
                // ToList takes a snapshot, and CancelEdit is called on every link in it.
                ModelApplicationDisplay.EvaluationTypeList.ToList().ForEach(v => v.CancelEdit());
                SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppDisplay.CancelEdit();
                // The slots are cleared and rebuilt from new entries made from the backups, which
                // stay unchanged, so a later cancel can restore them again.
                SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppDisplay.DisplayValues.Clear();
                SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppDisplay.BackupDisplayValues.ForEach(v =>
                {
                    SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppDisplay.DisplayValues.Add(new DisplayVariableType(v));
                });
                // The evaluation links are rebuilt from clones of the backups for the same reason,
                // so the backup list is never handed out directly.
                SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppDisplay.EvaluationTypeList.Clear();
                SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppDisplay.BackupEvaluationTypeList.ForEach(v =>
                {
                    SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppDisplay.EvaluationTypeList.Add((EvaluationLink)v.Clone());
                });
            }
        }

        /// <summary>
        /// Used to Reinitialize the ViewModelApplicationDisplay for edit init from ViewModelSettingsView
        /// </summary>
        /// <param name="ownerModel">The owner model.</param>
        /// <param name="chart">The chart.</param>
        /// <param name="applicationDisplayConfiguration">The application display configuratio.</param>
        internal void Reinitialize(object ownerModel, Chart chart, ApplicationDisplayConfiguration applicationDisplayConfiguration)
        {
            this.OwnerModel = ownerModel;
            ApplicationDetails edited = (OwnerModel as ModelSettingsOverview).CurrentEditedApplication;

            // The chart already held by the chart view model is kept when it is not null; the
            // passed chart is used only as a fallback, and the chart view model itself is not
            // replaced here.
            this.Model = new ModelApplicationDisplay2(edited, applicationDisplayConfiguration, this._viewModelChart.ModelChart.Chart ?? chart);
            this.ModelApplicationDisplay = (OwnerModel as ModelSettingsOverview).CurrentEditedApplication.ModelAppDisplay;
            // The existing list is cleared and refilled here rather than recreated, and it is then
            // replaced by the sorted copy further down.
            this.AvailableDisplayValues.Clear();

            this.AvailableDisplayValues.Add(new DisplayVariableType());
            foreach (DisplayVariableType item in Utils.GetAvailableDisplayValuesByApplicationTypeId((OwnerModel as ModelSettingsOverview).SettingsDetails, (OwnerModel as ModelSettingsOverview).CurrentEditedApplication.ApplicationTypeId))
            {
                this.AvailableDisplayValues.Add(item);

                // Same ID matching as in the constructor: a slot whose ID matches an available
                // item takes that item.
                for (int i = 0; i < ModelApplicationDisplay.DisplayValues.Count; i++)
                {
                    if (ModelApplicationDisplay.DisplayValues[i].ID == item.ID)
                    {
                        ModelApplicationDisplay.DisplayValues[i] = item;
                    }
                }
            }

            // Pads the slots up to six blank entries, as the constructor does.
            for (int i = this.ModelApplicationDisplay.DisplayValues.Count; i < 6; i++)
            {
                this.ModelApplicationDisplay.DisplayValues.Add(new DisplayVariableType());
            }

            // Clear requires the backup list to exist already on this display model; the
            // constructor creates it with new.
            this.ModelApplicationDisplay.BackupDisplayValues.Clear();
            this.ModelApplicationDisplay.DisplayValues.ForEach(v => this.ModelApplicationDisplay.BackupDisplayValues.Add(new DisplayVariableType(v)));

            this.AvailableDisplayValues = this.AvailableDisplayValues.OrderBy(x => x.DisplayName).ToList<DisplayVariableType>();

            // The evaluation link backup is refilled with clones, so a later cancel restores the
            // links as they are at this point.
            ModelApplicationDisplay.BackupEvaluationTypeList.Clear();
            ModelApplicationDisplay.EvaluationTypeList.ToList().ForEach(v => ModelApplicationDisplay.BackupEvaluationTypeList.Add((EvaluationLink)v.Clone()));

            IsNotDDl = IsNotDDl;
        }

        #endregion

        public string BackNavURI
        {
            get
            {
                // This page is the default, and it is kept for any application type that the
                // switch does not list.
                var backNavigationUri = "pack://application:,,,/View/Mockup/PageApplicationDisplay.xaml";

                // The application type ID of the edited application is cast to AppType, and each
                // listed type selects its own configuration page.
                switch ((AppType)SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ApplicationTypeId)
                {
                    case AppType.TempCelox:
                        backNavigationUri = "pack://application:,,,/View/Mockup/PageTempOxygenConfiguration.xaml";
                        break;
                    case AppType.Slac:
                        backNavigationUri = "pack://application:,,,/View/Mockup/PageSlagOxygenConfiguration.xaml";
                        break;

                    case AppType.DDL:
                        backNavigationUri = "pack://application:,,,/View/Mockup/PageSlagThickness.xaml";
                        break;

                    case AppType.TapTip:
                        backNavigationUri = "pack://application:,,,/View/Mockup/PageTempCarbonConfiguration.xaml";
                        break;

                    case AppType.Carbon:
                        backNavigationUri = "pack://application:,,,/View/Mockup/PageCarbonConfiguration.xaml";
                        break;
                }

                return backNavigationUri;
            }
        }

    }
}
