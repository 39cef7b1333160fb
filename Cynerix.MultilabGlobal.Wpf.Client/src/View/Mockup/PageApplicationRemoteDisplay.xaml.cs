/*
 * Runs a settings-editor page whose view model holds scoreboard evaluation links per area, and
 * ties its buttons to the shared static SettingEditor state. The constructor builds the view model
 * from the currently edited set and its selected place and opens edit transactions. Before
 * anything is written, the back buttons and the save button check for duplicate evaluation types
 * within an area and for validation errors. When changes exist the user is asked whether to save.
 * The answer goes into PageDialogResult and then to SaveEditLogic, and the two upper-level back
 * buttons also commit or roll back the configuration parameters of the place. The overview button
 * reuses ButtonBackOnce_Click with a null sender and reads the bCanContinue and PageDialogResult
 * values it leaves behind.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Windows.Forms;
using System.Windows.Navigation;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaktionslogik für PageApplicationRemoteDisplay.xaml
    /// </summary>
    public partial class PageApplicationRemoteDisplay : Page
    {
        #region Attributes

        /// <summary>
        /// Built once in the constructor and also set as DataContext, so Validation_Error's cast of
        /// DataContext reaches this same instance.
        /// </summary>
        private readonly ViewModelApplicationRemoteDisplay _viewModel;
        /// <summary>
        /// Reset to true at the start of each back handler and set to false only when the save
        /// question is answered with None or Cancel. ButtonBackSettingsOverview reads it after
        /// calling ButtonBackOnce_Click.
        /// </summary>
        private bool bCanContinue = true;
        /// <summary>
        /// Running count of binding errors kept by Validation_Error. For example, two Added events
        /// and one Removed event leave 1, so the view model still reports errors.
        /// </summary>
        private int _numberOfValidationErrors = 0;

        #endregion

        /// <summary>
        /// Dies ist der Konstruktor.
        /// </summary>
        public PageApplicationRemoteDisplay()
        {
            // Must run before the view model is assigned, so that the XAML elements exist when
            // DataContext is set.
            InitializeComponent();

            // Both arguments come from the static SettingEditor, so the page depends on an edited
            // set and a selected place already being chosen before it is created.
            _viewModel = new ViewModelApplicationRemoteDisplay
            (
                ownerModel: SettingEditor.CurrentEditedSetViewModel.Model,
                place: SettingEditor.CurrentEditedSetViewModel.SelectedPlace
            );
            DataContext = _viewModel;  //wird an das XAML gebunden

            //save entry state in model
            SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppRemoteDisplay.BeginEdit();
            // The view model's own model gets its BeginEdit as well, separate from the
            // application's model, so both have an entry state before any binding edits them.
            _viewModel.Model.BeginEdit();
        }

        /// <summary>
        /// Leaves the page one level back. PageDialogResult ends up true only when the user answers
        /// Yes. A null sender runs the same logic without navigating, which is how
        /// ButtonBackSettingsOverview uses it.
        /// </summary>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs evn)
        {
            bCanContinue = true;

            // The duplicate check comes before the validation check here, so a page with both
            // problems shows only the duplicate message.
            if (HasDuplicateEvaluations())
            {
                WindowGeneralConfirmation.Show(
                    message: Properties.Resources.EvaluationUniquePerArea,
                    caption: Properties.Resources.Error,
                    messageBoxButton: MessageBoxButtons.OK,
                    messageBoxIcon: MessageBoxIcon.Hand
                );
            }
            else
            if (_viewModel.HasValidationErrors || _viewModel.Model.ScoreboardEvaluationLinks.Any(l => !l.IsValid()))
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                //Bindung to higher setting-view model is provided by reference,
                //but changes to the model are important IMMEDIATELY
                bool evaluationModelHasChanges = _viewModel.Model.HasChanges;
                if (evaluationModelHasChanges)
                {
                    // The save question is shown only when the model reports changes. Otherwise
                    // the result is false without asking.
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            // Leaves PageDialogResult as it was and skips SaveEditLogic, so the
                            // user stays on the page with the edits still open.
                            bCanContinue = false;
                            break;
                        case MessageBoxResult.Yes:
                            {
                                PageDialogResult = true;
                                break;
                            }
                        case MessageBoxResult.No:
                            {
                                PageDialogResult = false;
                                break;
                            }
                    }
                }
                else
                {
                    PageDialogResult = false;
                }

                if (bCanContinue)
                {
                    // Passes the user's answer, so SaveEditLogic receives true for Yes and false
                    // for No or for no changes.
                    _viewModel.SaveEditLogic(PageDialogResult);

                    if (sender != null)
                        NavigationService.Navigate(new Uri(_viewModel.BackNavURI));
                }
            }
        }

        /// <summary>
        /// Groups the links by AreaId and reports a duplicate when a group has fewer distinct
        /// EvaluationTypeId values than members. For example, area 5 with types 2, 2 and 3 gives 2
        /// distinct values for 3 links, so the result is true. An empty list forms no groups and
        /// returns false.
        /// </summary>
        private bool HasDuplicateEvaluations()
        {
            //check for duplicate evaluations in particular ares
            var evaluationsGroupedByArea = _viewModel.Model.ScoreboardEvaluationLinks.GroupBy(l => l.AreaId);
            foreach (var group in evaluationsGroupedByArea)
            {
                var evaluations = group.ToArray();
                if (evaluations.Select(e => e.EvaluationTypeId).Distinct().Count() < evaluations.Length)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Goes back to the settings list. Besides the page's own edits, this also commits or
        /// cancels the application configuration for the selected place and saves the settings
        /// version. Unlike the other handlers, validation is checked before duplicates here.
        /// </summary>
        private void ButtonBackSettingsList_Click(object sender, RoutedEventArgs evn)
        {
            bCanContinue = true;
            if (_viewModel.HasValidationErrors || _viewModel.Model.ScoreboardEvaluationLinks.Any(l => !l.IsValid()))
            {
                //Validation Error: ---------------------------------------------------------------
                LightBoxUtils.GetValidationErrorsWarning();

                // When the call comes from a navigation request wrapped in
                // CancelNavigationEventArgs, the flag stops that pending navigation so the user
                // stays on the invalid page.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else if (HasDuplicateEvaluations())
            {
                WindowGeneralConfirmation.Show(
                    message: Properties.Resources.EvaluationUniquePerArea,
                    caption: Properties.Resources.Error,
                    messageBoxButton: MessageBoxButtons.OK,
                    messageBoxIcon: MessageBoxIcon.Hand
                );
            }
            else
            {
                //Save Condition:
                //Bindung to higher setting-view model is provided by reference,
                //but changes to the model are important IMMEDIATELY
                bool evaluationModelHasChanges = _viewModel.Model.HasChanges;
                // This is the same as asking when the evaluation model, the edited set, or its
                // settings version has changes. For example, edits only to the settings version
                // still bring up the question.
                if (!(!evaluationModelHasChanges && !SettingEditor.CurrentEditedSetViewModel.ModelHasChanges)
                        || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                {                    
                    switch (LightBoxUtils.GetSaveConfirmation())                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            bCanContinue = false;
                            // A pending outside navigation is also cancelled when the user backs
                            // out of the save question.
                            if (sender.GetType() == typeof(CancelNavigationEventArgs))
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                            break;
                        case MessageBoxResult.Yes:
                            {
                                PageDialogResult = true;
                                break;
                            }
                        case MessageBoxResult.No:
                            {
                                PageDialogResult = false;
                                break;
                            }
                    }
                }
                else
                {
                    PageDialogResult = false;
                }

                if (bCanContinue)
                {
                    _viewModel.SaveEditLogic(PageDialogResult);
                    // Parameter list of the currently selected place. It is passed by ref to
                    // EndEdit or CancelEdit below.
                    var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
                    if (PageDialogResult)  
                    {//save
                        // For a Celox or TempCarbon configuration, the chosen preset id is written
                        // into its preset-mode parameter slot before EndEdit, so the committed
                        // parameters carry it.
                        if (SettingEditor.CurrentEditedApplicationConfiguration is CeloxOxygenConfiguration)
                        {
                            parameters[(int)MultilabGlobal.Service.General.Utils.ParameterName.CeloxParameterPresetMode].ParamIntegerValue = SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.PresetId;
                        }
                        if (SettingEditor.CurrentEditedApplicationConfiguration is TempCarbonConfiguration)
                        {
                            parameters[(int)MultilabGlobal.Service.General.Utils.ParameterName.TapTipParameterPresetMode].ParamIntegerValue = SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration.PresetId;
                        }
                        SettingEditor.CurrentEditedApplicationConfiguration.EndEdit(ref parameters);
                        // The page moves to the settings list only when saving the settings
                        // version returns true. Otherwise it stays after the parameters were
                        // committed.
                        if (SettingEditor.SaveSettingsVersion())
                            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    }
                    else                
                    {//cancel edits
                        // On No or no changes, the configuration edits are rolled back and the
                        // page still returns to the list without saving a version.
                        SettingEditor.CurrentEditedApplicationConfiguration.CancelEdit(ref parameters);
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));

                    }
                }
            }
            
        }

        /// <summary>
        /// Goes back to the settings overview. It commits or cancels the configuration parameters
        /// like the settings-list handler, but does not save the settings version.
        /// </summary>
        private void ButtonBackSettingsOverview_Click(object sender, RoutedEventArgs evn)
        {
            bCanContinue = true;
            if (HasDuplicateEvaluations())
            {
                WindowGeneralConfirmation.Show(
                    message: Properties.Resources.EvaluationUniquePerArea,
                    caption: Properties.Resources.Error,
                    messageBoxButton: MessageBoxButtons.OK,
                    messageBoxIcon: MessageBoxIcon.Hand
                );
            }
            else
            if (_viewModel.HasValidationErrors || _viewModel.Model.ScoreboardEvaluationLinks.Any(l => !l.IsValid()))
            {
                //Validation-Error
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                // ButtonBackOnce_Click runs the duplicate and validation checks again, asks the
                // save question, calls SaveEditLogic and sets bCanContinue and PageDialogResult.
                // The lines below read those two values, so this call must come before them. The
                // null sender keeps it from navigating, so only the navigation to the overview runs.
                ButtonBackOnce_Click(null, evn);
                // False only when the user cancelled the save question inside
                // ButtonBackOnce_Click. In that case nothing is committed and no navigation
                // happens.
                if (bCanContinue)
                {
                    var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
                    if (PageDialogResult)
                    {
                        if (SettingEditor.CurrentEditedApplicationConfiguration is CeloxOxygenConfiguration)
                        {
                            parameters[(int)MultilabGlobal.Service.General.Utils.ParameterName.CeloxParameterPresetMode].ParamIntegerValue = SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.PresetId;
                        }
                        if (SettingEditor.CurrentEditedApplicationConfiguration is TempCarbonConfiguration)
                        {
                            parameters[(int)MultilabGlobal.Service.General.Utils.ParameterName.TapTipParameterPresetMode].ParamIntegerValue = SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration.PresetId;
                        }
                        SettingEditor.CurrentEditedApplicationConfiguration.EndEdit(ref parameters);
                    }
                    else
                    {
                        SettingEditor.CurrentEditedApplicationConfiguration.CancelEdit(ref parameters);
                    }
                    //send back to current app config page
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        /// <summary>
        /// Raised by ClosePage, so that listeners can read PageDialogResult from the page passed to
        /// them.
        /// </summary>
        public event OnPageClosed On_PageClose;
        /// <summary>
        /// True means the user chose to save. It is set by the back handlers and by ClosePage.
        /// </summary>
        public bool PageDialogResult { get; set; }
        /// <summary>
        /// pageDialogResult == true => OK dialog result
        /// </summary>
        /// <param name="pageDialogResult"></param>
        public void ClosePage(bool pageDialogResult)
        {            
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }

        /// <summary>
        /// Saves without asking: SaveEditLogic gets true once both the duplicate check and the
        /// validation check pass.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (HasDuplicateEvaluations())
            {
                WindowGeneralConfirmation.Show(
                    message: Properties.Resources.EvaluationUniquePerArea,
                    caption: Properties.Resources.Error,
                    messageBoxButton: MessageBoxButtons.OK,
                    messageBoxIcon: MessageBoxIcon.Hand
                );
            }
            else if (_viewModel.HasValidationErrors || _viewModel.Model.ScoreboardEvaluationLinks.Any(l => !l.IsValid()))
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                _viewModel.SaveEditLogic(true);

                NavigationService.Navigate(new Uri(_viewModel.BackNavURI));
            }
        }

        /// <summary>
        /// Skips all checks and hands false to SaveEditLogic before returning, even when the
        /// current input is invalid.
        /// </summary>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SaveEditLogic(false);

            NavigationService.Navigate(new Uri(_viewModel.BackNavURI));
        }

        /// <summary>
        /// Called for each binding validation change. Added increments the counter and any other
        /// action decrements it, so the view model's flag is true while at least one error remains.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;
            (this.DataContext as ViewModelApplicationRemoteDisplay).HasValidationErrors = (_numberOfValidationErrors > 0);
        }
    }
}
