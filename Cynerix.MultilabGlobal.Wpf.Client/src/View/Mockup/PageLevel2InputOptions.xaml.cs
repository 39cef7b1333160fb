/*
 * Edits the input options of the communication currently selected in the shared edited set,
 * through a view model built in the constructor from the static TelegramInputOptionsConfiguration
 * values. The three back handlers follow the same order: stop on validation errors, ask to save
 * only when the view model reports changes, then pass the reply to ApplyUserReply and navigate.
 * When a handler receives a CancelNavigationEventArgs as sender, it sets CancelNavigation to keep
 * the page open. Validation_Error keeps a running error count that feeds HasValidationErrors on
 * the view model, and the back handlers check that flag first.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    using System;
    using static Classes.SettingEditor;
    using ViewModel;
    using Assets.Helpers;
    using CustomEventArgs;
    using MultilabGlobal.Service.General.DataEntities;
    using System.Windows;
    using System.Windows.Controls;
    using Interface;

    /// <summary>
    /// Interaction logic for PageLevel2InputOptions.xaml
    /// </summary>
    public partial class PageLevel2InputOptions : Page
    {
        /// <summary>
        /// Read once in the constructor, so later changes to the configuration do not affect an
        /// open page. ButtonBackOnce, ButtonUndo and ButtonSave navigate to it, so it must hold an
        /// absolute URI string, which the Uri(string) constructor requires.
        /// </summary>
        private readonly string _navigationSource;
        private ViewModelPageLevel2InputOptions _viewModel;
        /// <summary>
        /// Running count maintained only by Validation_Error; HasValidationErrors is true while it
        /// is above zero.
        /// </summary>
        private int _numberOfValidationErrors;

        public PageLevel2InputOptions()
        {
            this.InitializeComponent();

            _navigationSource = TelegramInputOptionsConfiguration.NavigationSource;
            Communication communication = CurrentEditedSetViewModel.Model.SelectedCommunication;
            // The view model is given the selected communication and the register-input flag, and
            // its breadcrumb title comes from the same configuration as _navigationSource.
            this._viewModel = new ViewModelPageLevel2InputOptions(communication, TelegramInputOptionsConfiguration.SupportsRegisterInput)
                {
                    BreadcrumbTitle = TelegramInputOptionsConfiguration.BreadCrumbHeader
                };
            // Validation_Error later reads the view model back through DataContext rather than
            // _viewModel, so both must stay the same object.
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Navigate back to the settings list after validation and ask for saving the changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            // With errors, the warning is shown and nothing else happens; the page stays open and
            // no changes are applied or discarded.
            if (this._viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // The exact type is compared, so only a CancelNavigationEventArgs sender (not a
                // button) gets its navigation cancelled.
                if ((sender != null) && (sender.GetType() == typeof(CancelNavigationEventArgs)))
                     (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                // If there are no changes, no dialog is shown, and the defaults lead to
                // ApplyUserReply(false) followed by navigation to the settings list.
                var reset = true;
                var saveChanges = false;

                if (this._viewModel.HasChanges)
                {
                    // None and Cancel keep the page open. Yes sets saveChanges. No matches no
                    // case, so reset stays true and saveChanges false: the changes are discarded
                    // and navigation goes ahead.
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            reset = false;
                            if (sender.GetType() == typeof(CancelNavigationEventArgs))
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                            break;
                        case MessageBoxResult.Yes:
                            saveChanges = true;
                            break;
                    }
                }

                if (reset)
                {
                    // The reply is applied to the view model before any saving or navigation, on
                    // both the save and the discard path.
                    this._viewModel.ApplyUserReply(saveChanges);
                    if (saveChanges)
                    {
                        // After Yes, the page only leaves when SaveSettingsVersion (from the
                        // statically imported SettingEditor) returns true; on false it stays on
                        // this page.
                        if (SaveSettingsVersion())
                            this.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    }
                    else
                        this.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                }
            }
        }

        /// <summary>
        /// Navigate back to the pageSettingsOverview after validation and ask for saving the changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonBackSettingsOverview_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                if ((sender != null) && (sender.GetType() == typeof(CancelNavigationEventArgs)))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                // Plays the same role as reset in ButtonBackSettingsList_Click, and the dialog
                // cases are handled the same way.
                var canNavigate = true;
                var saveChanges = false;

                if (this._viewModel.HasChanges)
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            canNavigate = false;
                            if (sender.GetType() == typeof(CancelNavigationEventArgs))
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                            break;
                        case MessageBoxResult.Yes:
                            saveChanges = true;
                            break;
                    }
                }

                if (canNavigate)
                {
                    this._viewModel.ApplyUserReply(saveChanges);
                    if (saveChanges)
                    {
                        // Saving here only ends the edits on the communication and its
                        // DetailSettings and flags the whole edited set as changed. Unlike the
                        // settings list path, SaveSettingsVersion is not called.
                        CurrentEditedSetViewModel.Model.SelectedCommunication.EndEdit();
                        CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.EndEdit();
                        CurrentEditedSetViewModel.Model.HasChanges = true;
                    }
                    else
                    {
                        // The discard path also cancels LanceInputSettings; the ?. skips it when
                        // that property is null.
                        CurrentEditedSetViewModel.Model.SelectedCommunication.CancelEdit();
                        CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.CancelEdit();
                        CurrentEditedSetViewModel.Model.SelectedCommunication.LanceInputSettings?.CancelEdit();
                    }
                    // Once canNavigate holds, the overview is opened whether the reply was Yes or
                    // No.
                    this.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }


        /// <summary>
        /// Back once to the user's former position or till there are no parent pages left. If there are changes made, the user is asked to save them. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            // This handler never looks at the sender type, so an error only shows the warning and
            // keeps the page.
            if (this._viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                var overwriteValues = true;
                var applyChanges = false;

                if (this._viewModel.HasChanges)
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            overwriteValues = false;
                            break;
                        case MessageBoxResult.Yes:
                            applyChanges = true;
                            break;
                    }
                }

                if (overwriteValues)
                {
                    this._viewModel.ApplyUserReply(applyChanges);
                    // The target is the configured navigation source, not a fixed page.
                    this.NavigationService.Navigate(new Uri(_navigationSource));
                }
            }
        }

        /// <summary>
        /// Discard the input changes and navigate back.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            // Discards without a validation check or a confirmation dialog.
            _viewModel.ApplyUserReply(false);
            this.NavigationService.Navigate(new Uri(_navigationSource));
        }

        /// <summary>
        /// Apply the input changes and navigate back.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Applies the changes without checking HasValidationErrors, unlike the back handlers.
            _viewModel.ApplyUserReply(true);
            this.NavigationService.Navigate(new Uri(_navigationSource));
        }

        /// <summary>
        /// Validation error event. Counts the numbers of validation errors.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            // Any action other than Added counts as a removal. Example: two invalid fields give 2;
            // fixing one gives 1 and HasValidationErrors stays true; fixing the second gives 0 and
            // it becomes false.
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors += 1;
            else
                _numberOfValidationErrors -= 1;

            (DataContext as ViewModelPageLevel2InputOptions).HasValidationErrors = _numberOfValidationErrors > 0;
        }
    }
}
