/*
 * Edits the selected communication entry of the set open in SettingEditor and then commits or
 * discards the edit. ApplyUserReply is the single commit-or-discard step. It calls EndEdit or
 * CancelEdit on both the communication and its DetailSettings, and a commit also flags the set
 * model as changed. Back once, save and undo return to the settings overview. The settings-list
 * exit also persists the settings version when the user confirms. Validation is read only from the
 * view model's HasValidationErrors, which undo does not check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaktionslogik für PageCommunicationDigitalIn.xaml
    /// </summary>
    public partial class PageCommunicationDigitalIn : Page
    {
        #region PageBase Implementation

        public event OnPageClosed On_PageClose;

        /// <summary>
        /// Stores the result before raising On_PageClose; a subscriber must be attached first,
        /// because raising an event with no handlers throws a NullReferenceException.
        /// </summary>
        public void ClosePage(bool pageDialogResult)
        {
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }

        public bool PageDialogResult { get; set; }

        private ViewModelCommunicationDigitalIn _viewModel;

        public PageCommunicationDigitalIn()
        {
            InitializeComponent();
            // No display backups are taken on this page; rollback relies only on CancelEdit in
            // ApplyUserReply.
            _viewModel = new ViewModelCommunicationDigitalIn(SettingEditor.CurrentEditedSetViewModel.Model);
            DataContext = _viewModel;
        }
        #endregion
        #region Event-Handling
        /// <summary>
        /// Prompts only when the communication entry or its detail settings changed. Yes commits
        /// and No discards, while Cancel or a dismissed dialog keeps the page open; with no changes
        /// the exit is treated as a discard.
        /// </summary>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {

            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }

            var navigateBack = true;
            if (_viewModel.Model.SelectedCommunication.HasChanges || _viewModel.Model.SelectedCommunication.DetailSettings.HasChanges)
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
                PageDialogResult = false;
            }

            if (navigateBack)
            {
                ApplyUserReply(PageDialogResult);
                NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
            }
        }

        /// <summary>
        /// A true reply ends the edit on both objects, and false cancels both, so the entry and its
        /// detail settings are always closed together. After a commit the whole set model is
        /// flagged as changed as well.
        /// </summary>
        private void ApplyUserReply(bool userReply)
        {
            if(userReply)
            {
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true;
            }
            else
            {
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.CancelEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.CancelEdit();
            }
        }

        /// <summary>
        /// Leaves for the settings list. The prompt also counts unsaved changes in the set and its
        /// settings version. The sender may be a button or CancelNavigationEventArgs, and setting
        /// CancelNavigation keeps a pending navigation from leaving the page.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            #region Validate Pageinputs. 
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // The null check matters because a caller may pass no sender; the cancel branch
                // below assumes a sender is present.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    ((CancelNavigationEventArgs)sender).CancelNavigation = true;

                return;
            }
            #endregion
            var navigateBack = true;

            var hasCommunicationChanges = _viewModel.Model.SelectedCommunication.HasChanges || _viewModel.Model.SelectedCommunication.DetailSettings.HasChanges;
            if(hasCommunicationChanges || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
            { 
                //save dialog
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
                // The reply is applied before any save, so a Yes commits the entry before
                // SaveSettingsVersion persists the set.
                ApplyUserReply(PageDialogResult);
                if (PageDialogResult)
                {
                    // Navigates only when saving succeeds; otherwise the page stays open with the
                    // entry already committed.
                    if (SettingEditor.SaveSettingsVersion())
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                }
                else
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
            }
        }

        /// <summary>
        /// Commits without a prompt.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            // Commits with no prompt and without saving the settings version.
            ApplyUserReply(true);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            // Discards the pending edit with no validation check and no prompt.
            ApplyUserReply(false);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        #endregion
    }
}
