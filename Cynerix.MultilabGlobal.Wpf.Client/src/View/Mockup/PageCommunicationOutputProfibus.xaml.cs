using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Helpers;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for PageCommunicationOutputProfibus.xaml
    /// </summary>
	public partial class PageCommunicationOutputProfibus : Page, IPageBase, INavigating
	{
        /// <summary>
        /// A call to an existing method
        /// </summary>
        private Action _replaceRegisterTelegramResultBlocks;

        /// <summary>
        /// The view model
        /// </summary>
        private ViewModelCommunicationOutputProfibus _viewModel;

        /// <summary>
        /// number of validation errors 
        /// </summary>
        private int _numberOfValidationErrors;

        /// <summary>
        /// Indicates that the navigation can be aborted
        /// </summary>
        /// <param name="e">The <see cref="CancelNavigationEventArgs"/> instance containing the event data.</param>
        public void Navigating(CancelNavigationEventArgs e)
        {
            // Passes the navigation args as the sender so the handler can cancel the navigation.
            // The routed args are null because no click took place.
            ButtonBackSettingsList_Click(e, null);
        }

        /// <summary>
        /// Requires SettingEditor.CurrentEditedSetViewModel to be set before this page is created.
        /// The view model gets a new list of the set's telegrams, so adding or removing items does
        /// not change SettingsDetails.
        /// </summary>
        public PageCommunicationOutputProfibus()
		{
			InitializeComponent();

            // Initilialize the view model
            _viewModel = new ViewModelCommunicationOutputProfibus(SettingEditor.CurrentEditedSetViewModel.Model, SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Telegrams.ToList());
            DataContext = _viewModel;

            // Subscribe on the button event
			TelegramInputOptions.EditButtonClicked += TelegramInputOptions_EditButtonClicked;

            // Kept as a delegate so the input options page can run the register telegram
            // replacement for this page. _viewModel is read when the delegate runs.
            _replaceRegisterTelegramResultBlocks = () => RegisterTelegramHelper.ReplaceRegisterTelegram(_viewModel.Model.SelectedCommunication, _viewModel.ViewModelRegisterTelegram);
		}

        /// <summary>
        /// Sets the header informations and navigates to the source page
        /// </summary>
        void TelegramInputOptions_EditButtonClicked()
        {
            // Set the configuration for the target page            
            SettingEditor.TelegramInputOptionsConfiguration = new TelegramInputOptionsConfiguration()
            {
                BreadCrumbHeader = _viewModel.BreadCrumbHeader,
                NavigationSource = "pack://application:,,,/View/Mockup/PageCommunicationOutputProfibus.xaml",
                ReplaceRegisterTelegramResultBlocks = _replaceRegisterTelegramResultBlocks,
                SupportsRegisterInput = true
            };

            // The configuration is stored on SettingEditor before navigating, so it is in place
            // when the options page loads. NavigationSource names this page as the return target.
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageLevel2InputOptions.xaml"));
        }

        #region Implementation of IPage

        /// <summary>
        /// Occurs when [on page close].
        /// </summary>
        public event OnPageClosed On_PageClose;

        /// <summary>
        /// Closes the page.
        /// </summary>
        /// <param name="pageDialogResult"></param>
        public void ClosePage(bool pageDialogResult)
        {
          
            // The result is set before the event is raised, so handlers read the final value.
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }

        /// <summary>
        /// Used to notice the PageBase that this content is finished and needs to close
        /// </summary>
        public bool PageDialogResult { get; set; }

        #endregion

        /// <summary>
        /// Handles the back button event. In the mockup just goes to the Previous Page
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            // Invalid input blocks leaving. Nothing is committed or rolled back.
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }

            bool doNavigation = true;

            // On this page only DetailSettings changes trigger the prompt. Changes on
            // SelectedCommunication itself or on the set do not.
            if (_viewModel.Model.SelectedCommunication.DetailSettings.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    // A dialog closed without a choice (None) counts as Cancel. The page stays and
                    // the edits stay pending.
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        doNavigation = false;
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
                // With no changes the result is false, so pending edits are cancelled before
                // leaving.
                PageDialogResult = false;
            }

            // Navigate or Not
            if (doNavigation)
            {
                // Commit or rollback happens before navigating, so the overview page sees the
                // settled state.
                ApplyUserReply(PageDialogResult);
                NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
            }
        }

        /// <summary>
        /// Reacts if the user pressed the Save? dialogue.
        /// </summary>
        /// <param name="userReply">if set to <c>true</c> [user reply].</param>
        private void ApplyUserReply(bool userReply)
        {
            if (userReply)
            {
                // The register telegram result blocks are replaced before EndEdit, so the
                // replacement is committed with the rest.
                _replaceRegisterTelegramResultBlocks();

                //// Take the model in the new Settings version object.
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.EndEdit();
                // Flags the edited set as changed, even when only nested objects were edited.
                SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true;
            }
            else
            {
                // Roll back the old settings version
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.CancelEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.CancelEdit();
                // LanceInputSettings may be null; the null-conditional call then skips it. It is
                // rolled back here but has no matching EndEdit in the commit branch.
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.LanceInputSettings?.CancelEdit();
            }
        }

        /// <summary>
        /// Handles the Click event of the ButtonBack control.
        /// Go back to the SettingsList
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // Only a call through Navigating has a CancelNavigationEventArgs as sender. In
                // that case the outer navigation is cancelled too.
                if (sender != null && sender.GetType() == typeof (CancelNavigationEventArgs))
                {
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
                }
                return;
            }

            bool doNavigation = true;
            // On this route, changes in the set or its settings version also trigger the prompt,
            // because Yes saves the whole settings version.
            bool settingsChanged = _viewModel.Model.SelectedCommunication.DetailSettings.HasChanges;
            if (settingsChanged || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        doNavigation = false;
                        // Cancelling the dialog during Navigating also cancels the pending
                        // navigation.
                        if (sender.GetType() == typeof(CancelNavigationEventArgs))
                        {
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;
                        }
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

            // Navigate or Not        
            if (doNavigation)
            {
                ApplyUserReply(PageDialogResult);
                // If save settingsVersion is false we will display a warning for the user and cancel the navigation else we navigate
                if(PageDialogResult)
                {
                    // On Yes, navigation happens only if SaveSettingsVersion returns true. If it
                    // returns false, the page stays with the edits already committed.
                    if (SettingEditor.SaveSettingsVersion()) NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                        (sender as CancelNavigationEventArgs).CancelNavigation = true;
                }
                else
                {
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                }
            }
        }

        /// <summary>
        /// Handles the Save? button. The edited object will be saved to the original object
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            // Commits without a confirmation prompt.
            ApplyUserReply(true);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Handles the Undo? button. 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            // Rolls back without a confirmation prompt.
            ApplyUserReply(false);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Counts the binding validation errors on the page. Added increments the count; any other
        /// action decrements it. The count only stays right if every error is reported once as
        /// added and once as removed.
        /// </summary>
        private void Page_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            // One or more open errors sets both flags, and HasValidationErrors then blocks every
            // exit through the back handlers. Example: two errors added and one removed leave a
            // count of 1, so leaving stays blocked.
            _viewModel.UserInterfaceInputError = _numberOfValidationErrors > 0 ? true : false;
            _viewModel.HasValidationErrors = _viewModel.UserInterfaceInputError;
        }

        /// <summary>
        /// Handles the Checked event of the CheckBoxUseRegisters control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CheckBoxUseRegisters_Checked(object sender, RoutedEventArgs e)
        {
            // Switching register input on clears the telegram entries in TelegramControl.
            TelegramControl.ResetTelegrams();
        }
    }
}
