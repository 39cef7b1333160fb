/*
 * Edits the slag thickness configuration for the application place currently open in
 * SettingEditor, through a ViewModelSlagThickness built from that shared editor state. The
 * constructor takes backups of the application's local and remote display models before any edit.
 * Each exit handler then either commits, with EndEdit on the configuration and deletion of the
 * backups, or rolls back. A rollback calls CancelEdit, restores and deletes both backups, and
 * merges the restored display settings back into the evaluation and scoreboard links. Validation
 * errors reported by bound controls are counted, and while any remain they block every exit except
 * Undo. Leaving for the settings list also saves the whole settings version when the user
 * confirms.
 */
using System.Diagnostics.CodeAnalysis;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using Button = System.Windows.Controls.Button;
using DataGrid = System.Windows.Controls.DataGrid;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for PageSlagThickness.xaml
    /// </summary>
    public partial class PageSlagThickness : Page, IPageBase, INavigating
    {
        /// <summary>
        /// The navigation arguments are passed as the sender so the shared handler can set
        /// CancelNavigation and keep the user on this page. This happens when validation fails,
        /// when the prompt is cancelled or when saving fails.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        private ViewModelSlagThickness _viewModel;
        /// <summary>
        /// Rises on each Added validation event and falls on each removal. Only whether it is above
        /// zero is exposed, through HasValidationErrors.
        /// </summary>
        private int _numberOfValidationErrors = 0;

        public PageSlagThickness()
        {
            // The configuration is cast with as, so a current configuration of another type
            // reaches the view model as null.
            _viewModel = new ViewModelSlagThickness(
                SettingEditor.CurrentEditedSetViewModel.Model,
                SettingEditor.CurrentEditedApplicationConfiguration as SlagThicknessConfiguration);

            InitializeComponent();
            // Set after InitializeComponent so that bindings declared in XAML resolve against this
            // view model.
            DataContext = _viewModel;

            // A backup is created only if none exists yet. An existing one is kept, so a later
            // restore returns to that earlier snapshot.
            if (!SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.HasBackUp())
                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.CreateBackUp();

            if (!SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.HasBackUp())
                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.CreateBackUp();
        }

        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }

            var performNavigation = true;

            // Only this page's model and configuration are checked here. Set-level and version
            // changes are not, unlike the settings list path.
            if (_viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges)
            {
                // None or Cancel keeps the user on the page, No discards the edits and Yes commits
                // them.
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        performNavigation = false;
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
                // Without changes the result is false, so the rollback branch runs. It still
                // restores and clears the backups taken in the constructor.
                PageDialogResult = false;
            }

            if (performNavigation)
            {
                // The parameters for the editor's selected place are passed by ref to EndEdit or
                // CancelEdit.
                var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];

                if (PageDialogResult)
                {
                    _viewModel.Model.Configuration.EndEdit(ref parameters);
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                }
                else
                {
                    // The application type is read before CancelEdit because the merge calls below
                    // need it.
                    var applicationType = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
                    _viewModel.Model.Configuration.CancelEdit(ref parameters);

                    // The display model is restored first and its backup deleted. Its settings are
                    // then merged into the evaluation links of the view model's selected place,
                    // and that result replaces the stored links entry.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], applicationType);
                    // The remote display follows the same restore-then-delete order. It is then
                    // merged with the scoreboard evaluation links of the selected place.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_viewModel.SelectedPlace], applicationType);
                }

                NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
            }
        }

        /// <summary>
        /// Public because Navigating calls it. The sender is either a CancelNavigationEventArgs or
        /// the clicked control, so the cancel flag is set only when the sender is that event type.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
                return;
            }

            var performNavigation = true;
            // Unlike ButtonBackOnce_Click, this path also prompts when the edited set or its
            // settings version has changes, because it leaves the whole set.
            var modelHasChanges = _viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges;
            // Example: the page model has no changes but the settings version does, so the save
            // prompt is still shown.
            if (modelHasChanges || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        performNavigation = false;
                        if (sender.GetType() == typeof(CancelNavigationEventArgs))
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;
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

            if (performNavigation)
            {
                var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];

                if (PageDialogResult)
                {
                    // Commits this page's edits before the settings version is saved, so the save
                    // includes them.
                    _viewModel.Model.Configuration.EndEdit(ref parameters);

                    // Save Setting File
                    if (SettingEditor.SaveSettingsVersion())
                    {
                        // Set Navigation.
                        NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    }
                    else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    {
                        (sender as CancelNavigationEventArgs).CancelNavigation = true;
                    }
                }
                else
                {
                    // Undo changes made in pages related to current settings.
                    var applicationType = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
                    _viewModel.Model.Configuration.CancelEdit(ref parameters);

                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], applicationType);
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_viewModel.SelectedPlace], applicationType);

                    NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                }
            }
        }

        #region EventHandler

        /// <summary>
        /// Commits without a confirmation prompt, but only while no validation errors remain.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            // The parameters for the editor's selected place are handed to EndEdit.
            var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
            _viewModel.Model.Configuration.EndEdit(ref parameters);
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();

            NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// No validation check here, so undo works even while inputs are invalid.
        /// </summary>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            var parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
            var applicationType = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
            // The scoreboard merge below uses the application's own Place. The evaluation links
            // use the view model's SelectedPlace.
            var place = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.Place;
            // The rollback order matches the back handlers: cancel the configuration, restore and
            // delete the display backup, merge, then do the same for the remote display.
            _viewModel.Model.Configuration.CancelEdit(ref parameters);

            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], applicationType);
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[place], applicationType);

            NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        #endregion

        #region IPageBase Member

        /// <summary>
        /// Raised by ClosePage after PageDialogResult is set, so handlers can read the outcome from
        /// the page.
        /// </summary>
        public event OnPageClosed On_PageClose;

        /// <summary>
        /// Chooses between commit and rollback in both back handlers.
        /// </summary>
        public bool PageDialogResult { get; set; }

        /// <summary>
        /// The result is stored before the event is raised, so subscribers see the new value.
        /// </summary>
        public void ClosePage(bool pageDialogResult)
        {
            PageDialogResult = pageDialogResult;
            // Invoked directly, without a null check.
            On_PageClose(this);
        }

        #endregion

        /// <summary>
        /// Example: two Added events and one removal leave the count at 1, so HasValidationErrors
        /// stays true and the back and save handlers show the warning.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            // Any action other than Added is treated as a removal.
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            // Recomputed on every event, so the flag clears as soon as the last error is removed.
            _viewModel.HasValidationErrors = _numberOfValidationErrors > 0;
        }
    }
}
