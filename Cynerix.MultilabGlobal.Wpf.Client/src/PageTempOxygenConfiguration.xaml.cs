/*
 * Edits the temperature/oxygen configuration of the settings set held in
 * Classes.SettingEditor.CurrentEditedSetViewModel, for its selected place. The constructor builds
 * the view model from that shared state and backs up the application's local and remote display
 * models. Both exit handlers follow the same path: block exit while validation fails, ask to save
 * when there are changes, then commit or roll back. A commit writes the preset id into the place's
 * parameters, calls EndEdit and drops the backups. A rollback calls CancelEdit, restores the
 * backups and merges the display settings back into the evaluation links. Host navigation goes
 * through ButtonBackSettingsList_Click, which can cancel it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;


namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class PageTempOxygenConfiguration : Page, IPageBase, INavigating
    {
        /// <summary>
        /// This is the same object the constructor assigns as DataContext. The handlers read it
        /// through this field, while Validation_Error writes to it through DataContext.
        /// </summary>
        private ViewModel.ViewModelTempOxygenConfiguration _viewModel;

        /// <summary>
        /// Passes the navigation args as the sender, so the settings-list handler can set
        /// CancelNavigation. This keeps the user on the page when validation fails, the prompt is
        /// cancelled or saving fails.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            this.ButtonBackSettingsList_Click(e, null);
        }

        /// <summary>
        /// A running count of binding errors kept by Validation_Error: +1 when an error is added,
        /// −1 otherwise.
        /// </summary>
        private int _numberOfValidationErrors = 0;

        public PageTempOxygenConfiguration()
        {
            this.InitializeComponent();

            // CurrentEditedSetViewModel must already be set when the page is constructed, because
            // the model, its CeloxOxgenConfiguration and SelectedPlace all come from it.
            _viewModel = new ViewModel.ViewModelTempOxygenConfiguration(
                Classes.SettingEditor.CurrentEditedSetViewModel.Model,
                Classes.SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration,
                Classes.SettingEditor.CurrentEditedSetViewModel.SelectedPlace);

            this.DataContext = _viewModel;

            // A backup is created only when none exists, so an existing backup is kept. The exit
            // handlers later restore or delete these backups.
            if (!Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.HasBackUp())
                Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.CreateBackUp();

            if (!Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.HasBackUp())
                Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.CreateBackUp();
        }

        #region EventHandlers
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            // Counted binding errors or an invalid configuration show a warning and leave the page
            // open with nothing committed.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                Assets.Helpers.LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                bool ok = true;
                // The prompt appears only when the page model or its Configuration has changes.
                // Without changes, PageDialogResult becomes false and the rollback branch runs.
                if (_viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges)
                    switch (Assets.Helpers.LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.Cancel:
                        // Esc returns None and is handled like Cancel: ok stays false, so the page
                        // stays open and nothing is committed or rolled back.
                        case MessageBoxResult.None://ESC is pressed
                            ok = false;
                            break;
                        case MessageBoxResult.No:
                            this.PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            this.PageDialogResult = true;
                            break;
                    }
                else
                    this.PageDialogResult = false;

                if (ok)
                {
                    // The parameter list for the selected place, passed by ref to EndEdit or
                    // CancelEdit.
                    var placeParameters = Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[Classes.SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
                    if (this.PageDialogResult == true)
                    {
                        // Stores PresetId in the CeloxParameterPresetMode slot of the place's
                        // parameters before EndEdit runs.
                        Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[Classes.SettingEditor.CurrentEditedSetViewModel.SelectedPlace][(int)MultilabGlobal.Service.General.Utils.ParameterName.CeloxParameterPresetMode].ParamIntegerValue = Classes.SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.PresetId;
                        Classes.SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.EndEdit(ref placeParameters);
                        // After a commit, the backups made in the constructor are no longer
                        // needed.
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                    }
                    else
                    {
                        //Transfer all parameters back from merged order to our display model
                        var currentApplicationType = Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
                        // CancelEdit reverts the place's parameters. Each display model is then
                        // restored before its backup is deleted, so the restore uses the state
                        // saved in the constructor.
                        Classes.SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.CancelEdit(ref placeParameters);
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                        // The restored local display settings are merged into this place's
                        // evaluation links, and the result replaces the stored entry.
                        Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], currentApplicationType);
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                        // The restored remote display is merged into the place's scoreboard
                        // evaluation links.
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_viewModel.SelectedPlace], currentApplicationType);
                    }
                    // Both commit and rollback end on the settings overview.
                    this.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        /// <summary>
        /// Unlike ButtonBackOnce_Click, this also prompts when only set-level state changed, and on
        /// Yes it saves the settings version, leaving for the settings list only if the save
        /// succeeds. It is public so Navigating can call it.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                Assets.Helpers.LightBoxUtils.GetValidationErrorsWarning();
                // The sender is a CancelNavigationEventArgs only when the call comes from
                // Navigating; on a button click it is the clicked control.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                bool ok = true;
                bool checkToSave = _viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges;
                // Set-level flags count too. For example, if the page is untouched but
                // SettingsVersion.HasChanges is true, the prompt still appears.
                if (checkToSave || Classes.SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                    switch (Assets.Helpers.LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.Cancel:
                        case MessageBoxResult.None://ESC is pressed
                            ok = false;
                            if (sender.GetType() == typeof(CancelNavigationEventArgs))
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                            break;
                        case MessageBoxResult.No:
                            this.PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            this.PageDialogResult = true;
                            break;
                    }
                else
                    this.PageDialogResult = false;

                if (ok)
                {
                    var placeParameters = Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[Classes.SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
                    if (this.PageDialogResult == true)
                    {
                        Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[Classes.SettingEditor.CurrentEditedSetViewModel.SelectedPlace][(int)MultilabGlobal.Service.General.Utils.ParameterName.CeloxParameterPresetMode].ParamIntegerValue = Classes.SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.PresetId;
                        Classes.SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.EndEdit(ref placeParameters);
                        // When SaveSettingsVersion returns false, the page stays open; a host
                        // navigation is cancelled as well.
                        if (Classes.SettingEditor.SaveSettingsVersion())
                            this.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                        else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;
                    }
                    else
                    {
                        //Transfer all parameters back from merged order to our display model
                        var currentApplicationType = Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
                        Classes.SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.CancelEdit(ref placeParameters);
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                        Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], currentApplicationType);
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                        Classes.SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_viewModel.SelectedPlace], currentApplicationType);
                        // A rollback always navigates to the settings list, with no save
                        // attempted.
                        this.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    }
                }
            }
        }
        #endregion EventHandlers

        #region IPageBase Members
        /// <summary>
        /// Raised by ClosePage after PageDialogResult is set.
        /// </summary>
        public event OnPageClosed On_PageClose;
        public bool PageDialogResult
        {
            get;
            set;
        }

        /// <summary>
        /// Invoke is called without a null check, so at least one handler must be subscribed before
        /// ClosePage is called.
        /// </summary>
        public void ClosePage(bool pageDialogResult)
        {
            this.PageDialogResult = pageDialogResult;
            On_PageClose.Invoke(this);
        }
        #endregion

        /// <summary>
        /// Keeps HasValidationErrors in step with the count. For example, two errors added and then
        /// one removed leaves 1, so HasValidationErrors stays true.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            ((ViewModel.ViewModelTempOxygenConfiguration)this.DataContext).HasValidationErrors = (_numberOfValidationErrors > 0);
        }
    }
}
