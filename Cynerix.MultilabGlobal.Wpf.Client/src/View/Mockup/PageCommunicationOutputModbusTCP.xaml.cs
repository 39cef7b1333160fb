/*
 * Edits the output detail settings of the communication selected in the settings set held by
 * SettingEditor, and decides on each exit whether those edits are committed or rolled back. Every
 * exit path (back to the overview, back to the settings list, save, undo, or a navigation request
 * routed through Navigating) ends in ApplyUserReply and then navigates away. PageDialogResult
 * carries the user's choice from the save prompt into ApplyUserReply. The register telegram
 * delegate is built once in the constructor. It is shared with ApplyUserReply and, through
 * SettingEditor.TelegramInputOptionsConfiguration, with the input options page, which also
 * receives this page's address as NavigationSource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Helpers;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    public partial class PageCommunicationOutputModbusTCP : Page, IPageBase, INavigating
    {
        #region Fields

        /// <summary>
        /// Calls RegisterTelegramHelper.ReplaceRegisterTelegram with the selected communication and
        /// the view model's register telegram; it is invoked on commit and handed to the input
        /// options page.
        /// </summary>
        private System.Action _replaceRegisterTelegramResultBlocks;
        private ViewModelCommunicationOutputModbusTcp _viewModel;

        #endregion

        #region Events

        #region INavigating

        /// <summary>
        /// Passes the event args as sender so ButtonBackSettingsList_Click can veto the navigation
        /// through CancelNavigation; the routed event args are null, and that method never reads
        /// them.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        #endregion

        #endregion

        #region Construction

        public PageCommunicationOutputModbusTCP()
        {
            InitializeComponent();
            // ToList copies the telegrams into a new list, so later additions to or removals from
            // the set's collection do not reach the view model.
            _viewModel = new ViewModelCommunicationOutputModbusTcp(SettingEditor.CurrentEditedSetViewModel.Model, SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Telegrams.ToList());
            DataContext = _viewModel;
            TelegramInputOptions.EditButtonClicked += TelegramInputOptions_EditButtonClicked;
            // The lambda reads _viewModel when it runs, not when it is created.
            _replaceRegisterTelegramResultBlocks = () => RegisterTelegramHelper.ReplaceRegisterTelegram(_viewModel.Model.SelectedCommunication, _viewModel.ViewModelRegisterTelegram);
        }

        #endregion

        #region EventHandler

        private void TelegramInputOptions_EditButtonClicked()
        {
            // The configuration is stored on the shared SettingEditor so it is still available
            // after navigating to the input options page.
            SettingEditor.TelegramInputOptionsConfiguration = new TelegramInputOptionsConfiguration
            {
                BreadCrumbHeader = _viewModel.BreadCrumbHeader,
                NavigationSource = "pack://application:,,,/View/Mockup/PageCommunicationOutputModbusTCP.xaml",
                ReplaceRegisterTelegramResultBlocks = _replaceRegisterTelegramResultBlocks,
                SupportsRegisterInput
                = true
            };
            NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageLevel2InputOptions.xaml"));
        }

        #endregion

        #region IPageBase

        public event OnPageClosed On_PageClose;

        /// <summary>
        /// PageDialogResult is set before On_PageClose is raised, so handlers read the final
        /// result.
        /// </summary>
        public void ClosePage(bool pageDialogResult)
        {
            PageDialogResult = pageDialogResult;
            On_PageClose.Invoke(this);
        }

        #endregion

        /// <summary>
        /// Get or sets the dialog result. Is used to close the page via MVP pattern.
        /// </summary>
        public bool PageDialogResult { get; set; }

        /// <summary>
        /// Returns to the settings overview and consults only the detail settings' HasChanges;
        /// ButtonBackSettingsList_Click also checks set and version changes.
        /// </summary>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }

            // Despite its name, true means navigation goes ahead; only None or Cancel set it
            // false, which keeps the user on the page with the edits still open.
            var navigationCanceled = true;

            if (_viewModel.Model.SelectedCommunication.DetailSettings.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        navigationCanceled = false;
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
                // With nothing changed the result is false, so ApplyUserReply cancels the edit and
                // the values stay as they were.
                PageDialogResult = false;
            }

            if (navigationCanceled)
            {
                ApplyUserReply(PageDialogResult);
                NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
            }
        }

        /// <summary>
        /// True ends, false cancels, the pending edit; in both branches the communication is
        /// handled before its detail settings.
        /// </summary>
        private void ApplyUserReply(bool userReply)
        {
            if (userReply)
            {
                // Runs before EndEdit, so the register telegram replacement happens while the edit
                // is still open.
                _replaceRegisterTelegramResultBlocks();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.EndEdit();
                // This marks the whole set as changed after every commit, even one where no value
                // differs.
                SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true; // to configure save button input
            }
            else
            {
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.CancelEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.CancelEdit();
            }
        }

        /// <summary>
        /// Returns to the settings list and also serves navigation requests from Navigating, where
        /// sender is a CancelNavigationEventArgs. A Yes reply here also persists the settings
        /// version through SettingEditor.SaveSettingsVersion.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();

                // The type check tells a navigation request apart from a button click, which has
                // nothing to cancel.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    ((CancelNavigationEventArgs)sender).CancelNavigation = true;

                return;
            }

            var navigationCanceled = true;

            var communicationDetailHasChanges = _viewModel.Model.SelectedCommunication.DetailSettings.HasChanges;
            // Prompts if any of three flags is set: the detail settings, the edited set's model,
            // or its settings version. For example, unchanged details with a modified version
            // still prompt.
            if ((communicationDetailHasChanges || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges) ||
                SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        navigationCanceled = false;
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

            if (navigationCanceled)
            {
                ApplyUserReply(PageDialogResult);
                if (PageDialogResult)
                {
                    // When saving fails, the page stays open and a pending navigation request is
                    // cancelled, but ApplyUserReply has already ended the edits.
                    if (SettingEditor.SaveSettingsVersion())
                        NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                        (sender as CancelNavigationEventArgs).CancelNavigation = true;
                }
                else
                    NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
            }
        }

        /// <summary>
        /// Commits without prompting once validation passes.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            PageDialogResult = true;
            ApplyUserReply(PageDialogResult);
            NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Discards the edits with no validation check and no prompt.
        /// </summary>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            PageDialogResult = false;
            ApplyUserReply(PageDialogResult);
            NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Checking the box clears the telegrams held by TelegramControl.
        /// </summary>
        void CheckBoxUseRegisters_Checked(object sender, RoutedEventArgs e)
        {
            TelegramControl.ResetTelegrams();
        }
    }
}
