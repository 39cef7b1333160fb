/*
 * Backs the temperature and oxygen application configuration page of the settings editor. It wraps
 * the configuration being edited in ModelTempOxygenConfiguration and works on the set under edit
 * through SettingEditor.CurrentEditedSetViewModel. Save writes the chosen preset id into the
 * place's parameters, ends the configuration edit and drops the display backups. Cancel cancels
 * the edit, restores the local and remote display backups and merges them back into the place's
 * evaluation links. Both then navigate to the settings overview page. Loading a preset replaces
 * the configuration with a clone and rebuilds the display values and evaluation links from the
 * cached parameter preset.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.View;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.iM2.Localization;
using System;
using System.Linq;
using System.Windows.Input;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTempOxygenConfiguration : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Each command is created on the first getter call and cached in its field, so bindings
        /// get the same instance on every read.
        /// </summary>
        private ICommand _equationEditorCommand;
        private ICommand _saveCommand;
        private ICommand _cancelCommand;
        
        private ICommand _appDisplay;
        private ICommand _appRemoteDisplay;
        private ICommand _applicationPresets;

        #endregion

        #region Properties

        /// <summary>
        /// Breadcrumb text is the translated application display name and the translated
        /// BcdOutputCommunication text, joined by one space. It is raised again after a preset is
        /// loaded, because Model.Configuration is then a different object.
        /// </summary>
        public String BreadCrumbDisplayTest
        {
            get
            {
                return String.Join(" ", LocalizationManager.GetTranslatedText(Model.Configuration.ApplicationDisplayName), LocalizationManager.GetTranslatedText("BcdOutputCommunication"));
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand<object>(delegate(object o)
                    {
                        // Order matters: the preset id is written into the place's CeloxParameterPresetMode parameter
                        // before EndEdit ends the configuration edit.
                        SerializableDictionary<int, UsedParameter> tmp = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
                        // The place's parameter dictionary is indexed by the numeric value of the
                        // ParameterName member. The preset id lands in that parameter's integer
                        // value.
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace][(int)MultilabGlobal.Service.General.Utils.ParameterName.CeloxParameterPresetMode].ParamIntegerValue = SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.PresetId;
                        // tmp refers to the same dictionary updated on the line above, so EndEdit
                        // sees the new preset id. Because tmp is passed by ref, a reassignment
                        // inside EndEdit changes only the local variable.
                        SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.EndEdit(ref tmp);
                        // Saving keeps the edited display settings, so the local and remote
                        // backups are discarded, not restored.
                        SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                        SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                        (o as System.Windows.Controls.Page).NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                        // Save is enabled only while the configuration reports itself valid and
                        // the view model has no validation errors.
                        ; }, (o) => Model.Configuration.IsValid() && !HasValidationErrors);

                return _saveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand<object>(
                        o =>
                        {
                            CancelCommandLogic(o);
                        },
                        (o) =>
                        {
                            // Cancel is always available.
                            return true;
                        });
                }
                return _cancelCommand;
            }
        }

        private void CancelCommandLogic(object o)
        {
            // CancelEdit receives the selected place's parameter dictionary by ref.
            SerializableDictionary<int, UsedParameter> tmp1 = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
            // The application type id is read before the restores, because both merges below need
            // it.
            int appTypeId = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
            SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.CancelEdit(ref tmp1);

            // Restore, then delete the backup, then merge: the merge reads the display values, so
            // it must run after the restore for the evaluation links to reflect the pre-edit
            // display.
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
            // The stored evaluation links for this view model's SelectedPlace are replaced by the
            // merge result.
            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[SelectedPlace], appTypeId);

            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
            // Unlike the local display, the remote merge's return value is not stored. Merge is
            // given the place's scoreboard evaluation links entry directly.
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[SelectedPlace], appTypeId);

            (o as System.Windows.Controls.Page).NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        public ModelTempOxygenConfiguration Model { get; set; }

        #endregion

        /// <summary>
        /// The same activePlace feeds the model and SelectedPlace. SelectedPlace keys the
        /// EvalutionLinks, ScoreboardEvaluationLinks and Applications lookups in cancel and preset
        /// loading.
        /// </summary>
        public ViewModelTempOxygenConfiguration(object ownerModel, CeloxOxygenConfiguration config, Places activePlace)
        {
            Model = new ModelTempOxygenConfiguration(config, ownerModel, activePlace);
            OwnerModel = ownerModel;
            SelectedPlace = activePlace;
        }

        public ICommand ApplicationDisplayCommand
        {
            get
            {
                if (_appDisplay == null)
                {
                    _appDisplay = new RelayCommand<object>(o => AppDisplayConfig(o));
                }
                return _appDisplay;
            }
        }
        private void AppDisplayConfig(object o)
        {
            // Navigation runs only when the command parameter implements IPageBase; any other
            // parameter is ignored.
            if (o is IPageBase)
            {
                (o as System.Windows.Controls.Page).NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageApplicationDisplay.xaml"));
            }
        }

        public ICommand ApplicationRemoteDisplayCommand
        {
            get
            {
                if (_appRemoteDisplay == null)
                {
                    _appRemoteDisplay = new RelayCommand<object>(o => AppRemoteDisplayConfig(o));
                }
                return _appRemoteDisplay;
            }
        }
        private void AppRemoteDisplayConfig(object o)
        {
            // Same guard as the local display command, but it targets the remote display page.
            if (o is IPageBase)
            {
                (o as System.Windows.Controls.Page).NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageApplicationRemoteDisplay.xaml"));
            }
        }

        public ICommand EquationEditorCommand
        {
            get
            {
                if (_equationEditorCommand == null)
                    _equationEditorCommand = new RelayCommand<object>(o => EquationEditor(o));

                return _equationEditorCommand;
            }
        }
        private void EquationEditor(object o)
        {
        }


        public ICommand ApplicationPresetsCommand
        {
            get
            {
                if (_applicationPresets == null)
                    _applicationPresets = new RelayCommand<object>(o => LoadApplicationPresets(o));

                return _applicationPresets;
            }
        }
        /// <summary>
        /// Methode wird aufgerufen wenn auf das Popup Menu ein Klick erfolgt.
        /// </summary>
        private void LoadApplicationPresets(object o)
        {
            IApplicationConfigurationWithPreset newSelectedConfiguration;
            var selectedConfiguration = Model.Configuration;
            var configurations = Model.Configurations.ToArray();

            IApplicationConfigurationWithPreset[] configurations2 = configurations;
            // Show receives all configurations and the current one. It returns true only when a
            // configuration was picked, which it delivers through the out parameter; otherwise
            // nothing changes.
            if (WindowLoadApplicationPresets.Show(configurations2, selectedConfiguration, out newSelectedConfiguration))
            {
                // The pick is cloned so later edits do not alter the entry in the preset list. The
                // clone becomes both the model's configuration and the editor's current
                // configuration. The cast throws if the pick is not a CeloxOxygenConfiguration.
                SettingEditor.CurrentEditedApplicationConfiguration = Model.Configuration = (CeloxOxygenConfiguration)newSelectedConfiguration.Clone();

                //load parameters
                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DisplayValues.Clear();
                // Finds the cached preset set for the set's temperature mode whose
                // ParameterPresetSetId equals the pick's PresetId. When none matches, the result
                // is null, DisplayValues stays empty and only the merge below runs.
                var parameterset = ServiceCache.ParameterPresets[SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.TemperatureMode]
                    .FirstOrDefault(p => p.ParameterPresetSetId == newSelectedConfiguration.PresetId);

                if(parameterset != null)
                {
                    // Only links with a DisplaySequenceId of 0 or more are taken, in ascending
                    // order. For example, ids 2, -1 and 0 yield entries for 0 and then 2. Each
                    // link is appended to the place's existing evaluation links, not substituted
                    // for them.
                    parameterset.EvaluationLinks.Where(e => e.DisplaySequenceId > -1).OrderBy(e => e.DisplaySequenceId).ToList().ForEach(
                    e =>
                    {
                        // Each display value carries only the evaluation type id; both names are
                        // the literal text UNKNOWN.
                        SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DisplayValues.Add(new DisplayVariableType() { DisplayName = "UNKNOWN", ID = e.EvaluationTypeId, IsFormulaType = false, UniqueName = "UNKNOWN" });
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[SelectedPlace].Add(e);
                    });

               
                    // Single throws unless exactly one application of type 1 exists for the place;
                    // it receives the preset's CeloxApplicationDisplayName parameter as description.
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Applications[SelectedPlace].Single(a => a.ApplicationTypeId == 1)
                        .Description = parameterset.Parameters[(int)MultilabGlobal.Service.General.Utils.ParameterName.CeloxApplicationDisplayName].ParamAlphanumericValue;
                }

                //merge settings into evaluation links
                SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[SelectedPlace], SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId);

                // The replaced configuration is flagged as changed, and the breadcrumb is
                // refreshed for its display name.
                Model.Configuration.HasChanges = true;
                OnPropertyChanged(() => BreadCrumbDisplayTest);
            }
        }
    }
}
