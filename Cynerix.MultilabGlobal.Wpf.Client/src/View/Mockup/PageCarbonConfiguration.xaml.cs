/*
 * Edits the carbon configuration of the application currently open in SettingEditor and then
 * commits or discards those edits. The constructor wraps the shared edited set and configuration
 * in a ViewModelCarbonConfiguration. It also snapshots the application's display and remote
 * display settings, so a later exit can still roll them back. Each exit (back once, back to the
 * settings list, save, undo) calls EndEdit or CancelEdit on the configuration with the selected
 * place's parameters. A discard also restores both display snapshots and merges them back into
 * that place's evaluation links. Validation_Error counts binding errors for HasValidationErrors,
 * which every exit except undo checks first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaktionslogik für PageCarbonConfiguration.xaml
    /// </summary>
    public partial class PageCarbonConfiguration : Page, IPageBase, INavigating
    {
        /// <summary>
        /// Runs when navigation is about to leave the page and goes through the settings-list exit.
        /// The event args are passed in as the sender, so that exit can set CancelNavigation when
        /// validation fails or the prompt is cancelled; the RoutedEventArgs argument is null on
        /// this path.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        #region PageBase Implementation

        public event OnPageClosed On_PageClose;
        public bool PageDialogResult { get; set; }

        /// <summary>
        /// Stores the result before raising On_PageClose so subscribers can read it; a handler must
        /// be attached before this is called, because raising an event with no subscribers throws a
        /// NullReferenceException.
        /// </summary>
        public void ClosePage(bool pageDialogResult)
        {
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }

        #endregion

        private ViewModelCarbonConfiguration _viewModel;
        /// <summary>
        /// Running count of binding validation errors reported to Validation_Error; the view
        /// model's HasValidationErrors is true while it is above zero.
        /// </summary>
        private int _numberOfValidationErrors = 0;

        public PageCarbonConfiguration()
        {
            InitializeComponent();

            // The view model is built from the shared editor state; the "as" cast gives null when
            // the current configuration is not a CarbonConfiguration.
            _viewModel = new ViewModelCarbonConfiguration(SettingEditor.CurrentEditedSetViewModel.Model, SettingEditor.CurrentEditedApplicationConfiguration as CarbonConfiguration);
            DataContext = _viewModel;

            // A backup is created only when none exists yet, so coming back to the page keeps the
            // earlier snapshot instead of replacing it with values that may already be edited.
            if (!SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.HasBackUp()) SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.CreateBackUp();
            if (!SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.HasBackUp()) SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.CreateBackUp();
        }

        #region Event-Handling

        /// <summary>
        /// Returns to the settings overview without persisting the settings version. Only the
        /// configuration's own HasChanges triggers the prompt: Yes commits, No discards, and Cancel
        /// or a dismissed dialog (None) keeps the user on the page.
        /// </summary>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            // Both gates must pass: the count of binding errors from the view and the model-level
            // IsValid check.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }

            var navigateBack = true;
            if (_viewModel.Model.Configuration.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        navigateBack = false;
                        break;
                    case MessageBoxResult.No:
                        PageDialogResult = false;
                        break;
                    case MessageBoxResult.Yes:
                        PageDialogResult = true;
                        break;
                }
            }
            else
            {
                // With no changes the exit is handled as a discard, so the display backups are
                // still restored and removed.
                PageDialogResult = false;
            }

            if (navigateBack)
            {
                // Parameters are looked up by the place selected in the set view model and handed
                // to EndEdit or CancelEdit by reference.
                var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];

                if (PageDialogResult)
                {
                    // After a commit the snapshots taken in the constructor are no longer needed
                    // for a rollback, so both are deleted.
                    _viewModel.Model.Configuration.EndEdit(ref parameters);
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                }
                else
                {
                    #region refresh EvaluationLinks and ScoreboardEvaluationLinks if changes are canceled

                    // The application type is read before CancelEdit, so both merges below receive
                    // the type as it stood before the rollback.
                    var oldAppType = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;

                    _viewModel.Model.Configuration.CancelEdit(ref parameters);

                    // Ergebnisdisplay
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
                    // The backup is restored first and deleted only afterwards; in the reverse
                    // order there would be no snapshot left to restore from.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();

                    // The restored display settings are merged into the selected place's
                    // evaluation links, and the result replaces that place's entry.
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], oldAppType);
                    
                    // Remoteanzeige
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();

                    // The remote display is merged against the scoreboard evaluation links of the
                    // same place, using the type captured before the rollback.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_viewModel.SelectedPlace], oldAppType);
                    #endregion
                }

                NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
            }
        }

        /// <summary>
        /// Leaves for the settings list. The sender is either a button or the
        /// CancelNavigationEventArgs forwarded by Navigating. The prompt also appears for unsaved
        /// changes in the whole set or its settings version, not only in this configuration.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            #region Validate Pageinputs
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // When the call came from Navigating, the pending navigation is cancelled so the
                // user stays on the page with the errors shown.
                if (sender.GetType() == typeof(CancelNavigationEventArgs))
                    ((CancelNavigationEventArgs)sender).CancelNavigation = true;

                return;
            }
            #endregion
            var navigateBack = true;
            var settingsChanged = _viewModel.Model.Configuration.HasChanges;
            // Three sources count as unsaved: this configuration, the set model, and the settings
            // version. Any one of them leads to the save prompt.
            if (settingsChanged || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        navigateBack = false;
                        if (sender.GetType() == typeof(CancelNavigationEventArgs))
                            ((CancelNavigationEventArgs)sender).CancelNavigation = true;
                        break;
                    case MessageBoxResult.No:
                        PageDialogResult = false;
                        break;
                    case MessageBoxResult.Yes:
                        PageDialogResult = true;
                        break;
                }
            }
            else
            {
                PageDialogResult = false;
            }

            if (navigateBack)
            {
                var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];

                if (PageDialogResult)
                {
                    _viewModel.Model.Configuration.EndEdit(ref parameters);
                    // Yes also persists the settings version. The page navigates only if saving
                    // succeeds; otherwise a pending navigation is cancelled and the page stays
                    // open with the committed configuration.
                    if (SettingEditor.SaveSettingsVersion())
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                        (sender as CancelNavigationEventArgs).CancelNavigation = true;
                }
                else
                {
                    #region refresh EvaluationLinks and ScoreboardEvaluationLinks if changes are canceled

                    // Captured before CancelEdit so the merges receive the application type from
                    // before the rollback.
                    var oldAppType = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;

                    _viewModel.Model.Configuration.CancelEdit(ref parameters);

                    // Ergebnisdisplay
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();

                    // Replaces the selected place's evaluation links with the restored display
                    // settings merged into them.
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], oldAppType);

                    // Remoteanzeige
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();

                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_viewModel.SelectedPlace], oldAppType);
                    #endregion

                    // A discard always leaves for the settings list; nothing is saved here.
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                }
            }
        }

        /// <summary>
        /// Commits without a prompt. The backups are deleted so that no later discard
        /// can roll back to the state before this save.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Same two validation gates as the back exits; saving is refused while either reports
            // a problem.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            // Commits the configuration into the selected place's parameters; the settings version
            // is not saved on this path.
            var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
            _viewModel.Model.Configuration.EndEdit(ref parameters);

            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();

            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Rolls back with no validation check and no prompt, then returns to the overview.
        /// </summary>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
            var oldAppType = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
            // The application's Place is read before CancelEdit and used below as the key into
            // ScoreboardEvaluationLinks.
            var oldAppPlace = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.Place;

            _viewModel.Model.Configuration.CancelEdit(ref parameters);

            // Ergebnisdisplay
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();

            // The display merge is keyed by the view model's SelectedPlace and uses the
            // application type captured before the rollback.
            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], oldAppType);

            // Remoteanzeige
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();

            // The remote display is merged against the scoreboard links stored under the Place
            // captured above.
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[oldAppPlace], oldAppType);

            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }
        #endregion

        #region Page Validation Handling
        /// <summary>
        /// Receives WPF validation error notifications from the page's bindings. Each Added raises
        /// the count and any other action lowers it. Example: two invalid fields give 2; fixing one
        /// gives 1, so the flag stays true; fixing the other gives 0 and clears it.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            ((ViewModelCarbonConfiguration)DataContext).HasValidationErrors = _numberOfValidationErrors > 0;
        }
        #endregion
    }
}
