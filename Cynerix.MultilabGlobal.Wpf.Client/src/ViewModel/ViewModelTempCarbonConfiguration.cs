/*
 * Edits a temp carbon application configuration inside the settings editor, wrapping it in
 * ModelTempCarbonConfiguration together with its owner object. Navigation commands take the
 * current Page as their parameter and move to the display, remote display or settings overview
 * pages. Saving and preset loading act mainly on the static
 * SettingEditor.CurrentEditedSetViewModel: saving writes the preset id into the current place's
 * parameters, ends the edit, discards the display backups and returns to the overview. Loading a
 * preset swaps in a clone of the chosen configuration and rebuilds the display values and
 * evaluation links for the selected place.
 */
using System;
using System.Windows.Input;
using System.Linq;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTempCarbonConfiguration: ViewModelBase
    {
        #region Internal Parameters

        /// <summary>
        /// Command fields are created on first read of their properties and reused afterwards.
        /// </summary>
        private ICommand _equationEditorCommand;
        private ICommand _saveCommand;
        private ICommand _appDisplay;
        private ICommand _appRemoteDisplay;
        private ICommand _applicationPresets;

        #endregion

        #region Constructor
        public ViewModelTempCarbonConfiguration(object ownerModel, TempCarbonConfiguration configuration, Places activePlace)
        {
            // The active place is stored before the model is built; the same owner object goes
            // both to the model and to OwnerModel.
            SelectedPlace = activePlace;
            Model = new ModelTempCarbonConfiguration(ownerModel, configuration);
            OwnerModel = ownerModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the hierarchical display string for breadcrumb navigation.
        /// </summary>
        public string BreadCrumbDisplayTest
        {
            // Joins the translated application display name and the translated
            // BcdOutputCommunication text with a single space.
            get { return string.Join(" ", Cynerix.iM2.Localization.LocalizationManager.GetTranslatedText(Model.Configuration.ApplicationDisplayName), Cynerix.iM2.Localization.LocalizationManager.GetTranslatedText("BcdOutputCommunication")); }
        }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        public ModelTempCarbonConfiguration Model
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the command goes to application display page.
        /// </summary>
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
            // The parameter must be a Page that also implements IPageBase; an IPageBase that is
            // not a Page makes the cast throw.
            if (o != null && o is IPageBase)
            {
                ((Page)o).NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageApplicationDisplay.xaml"));
            }
        }

        /// <summary>
        /// Gets the command goes to remote display page.
        /// </summary>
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
            // Same navigation pattern as the application display command, targeting the remote
            // display page.
            if (o is IPageBase)
            {
                ((Page)o).NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageApplicationRemoteDisplay.xaml"));
            }
        }

        /// <summary>
        /// Gets the command to open equation editor.
        /// </summary>
        public ICommand EquationEditorCommand
        {
            get
            {
                if (_equationEditorCommand == null)
                {
                    _equationEditorCommand = new RelayCommand<object>(o => { EquationEditor(o); });
                }

                return _equationEditorCommand;
            }
        }

        /// <summary>
        /// Gets the command to save changes in general.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                // CanExecute requires a valid configuration and no validation errors; execute
                // expects the command parameter to be a Page for the final navigation.
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand<object>(
                        (o) =>
                            {
                                // The parameter set is taken for the selected place of the
                                // currently edited set view model, not for this view model's
                                // SelectedPlace.
                                var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
                                // PresetId is written into the TapTipParameterPresetMode parameter of the current place
                                // before EndEdit receives that parameter set.
                                parameters[(int)MultilabGlobal.Service.General.Utils.ParameterName.TapTipParameterPresetMode].ParamIntegerValue = SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration.PresetId;
                                SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration.EndEdit(ref parameters);
                                // Once the configuration is committed, the backups of both display
                                // models are deleted.
                                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                                ((Page)o).NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                            }, 
                        (o) => { return Model.Configuration.IsValid() && !this.HasValidationErrors; });

                return _saveCommand;
            }
        }

        private void EquationEditor(object o)
        {
        }

        /// <summary>
        /// Gets command to load application presets.
        /// </summary>
        public ICommand ApplicationPresetsCommand
        {
            get
            {
                if (_applicationPresets == null)
                {
                    _applicationPresets = new RelayCommand<object>(o => { LoadApplicationPresets(o); });
                }

                return _applicationPresets;
            }
        }

        /// <summary>
        /// Nothing changes unless the presets window returns true with a selection.
        /// </summary>
        private void LoadApplicationPresets(object o)
        {
            var currentConfiguration = Model.Configuration;
            IApplicationConfigurationWithPreset newSelectedConfiguration = null;

            // The preset list is passed to the window as an array snapshot of the model's
            // configurations.
            var presets = this.Model.Configurations.ToArray();

            if (WindowLoadApplicationPresets.Show(presets, currentConfiguration, out newSelectedConfiguration))
            {
                // A clone is used so later edits do not alter the chosen preset; the same clone
                // becomes both this model's configuration and the editor's current application
                // configuration.
                SettingEditor.CurrentEditedApplicationConfiguration = Model.Configuration = (TempCarbonConfiguration)newSelectedConfiguration.Clone();
                // Display values are cleared first so that only the new preset's entries remain.
                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DisplayValues.Clear();

                // The preset is looked up in the cache for the current set's temperature mode by
                // matching ParameterPresetSetId with the chosen configuration's PresetId, and may
                // be null.
                var preset = ServiceCache.ParameterPresets[SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.TemperatureMode]
                    .FirstOrDefault(p => p.ParameterPresetSetId == newSelectedConfiguration.PresetId);

                if (preset != null)
                {
                    // Only links with DisplaySequenceId of 0 or more are used, in ascending order;
                    // with ids 2, -1 and 0 the link with 0 is added first, then 2. Each link adds
                    // a placeholder display value with UNKNOWN names and is appended to the
                    // place's evaluation links.
                    preset.EvaluationLinks
                        .Where(e => e.DisplaySequenceId > -1)
                        .OrderBy(e => e.DisplaySequenceId)
                        .ToList()
                        .ForEach(e =>
                        {
                            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DisplayValues.Add(new DisplayVariableType { DisplayName = "UNKNOWN", ID = e.EvaluationTypeId, IsFormulaType = false, UniqueName = "UNKNOWN" });
                            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[SelectedPlace].Add(e);
                        });

                    // Exactly one application of type 5 must exist for the place, or Single
                    // throws. Its description comes from the preset's TapTipApplicationDisplayName parameter.
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Applications[SelectedPlace].Single(a => a.ApplicationTypeId == 5).Description = preset.Parameters[(int)MultilabGlobal.Service.General.Utils.ParameterName.TapTipApplicationDisplayName].ParamAlphanumericValue;
                }

                // The merge runs even when no preset was found, and its result replaces the
                // place's evaluation link list.
                var evaluationLinks = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks;
                evaluationLinks[SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(evaluationLinks[SelectedPlace], SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId);

                // The configuration is flagged as changed and the breadcrumb is refreshed because
                // the application display name may have changed.
                Model.Configuration.HasChanges = true;
                OnPropertyChanged(() => BreadCrumbDisplayTest);
            }
        }
        #endregion
    }
}
