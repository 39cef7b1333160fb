/*
 * Edits the output detail settings of the communication selected in SettingEditor's current
 * settings set. When the page is left, it commits those edits or rolls them back. Before
 * navigating, exit paths check validation errors, ask about unsaved changes, and call
 * ApplyUserReply, which ends or cancels the edit on the communication and its detail settings. The
 * register telegram replacement delegate, built in the constructor, is used on commit and passed
 * to the input options page along with this page's address. The back buttons pass the prompt's
 * outcome through PageDialogResult. Save and undo pass a fixed value to ApplyUserReply instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    public partial class PageCommunicationOutputProfinet : Page, IPageBase, INavigating
    {
        #region Fields

        /// <summary>
        /// Wraps the call to RegisterTelegramHelper.ReplaceRegisterTelegram for the selected
        /// communication; it is created once and shared with the input options page through
        /// SettingEditor.
        /// </summary>
        private System.Action _replaceRegisterTelegramResultBlocks;
        private ViewModelCommunicationOutputProfinet _viewModel;

        #endregion

        #region Events

        #region INavigating

        /// <summary>
        /// Routes an external navigation request through the settings-list exit, with the event
        /// args as sender so the request can be cancelled there.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        #endregion

        #endregion

        #region Construction

        public PageCommunicationOutputProfinet()
        {
            InitializeComponent();
            // The telegrams are copied by ToList, so the view model gets its own list, not the
            // set's collection.
            _viewModel = new ViewModelCommunicationOutputProfinet(SettingEditor.CurrentEditedSetViewModel.Model, SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Telegrams.ToList());
            DataContext = _viewModel;
            TelegramInputOptions.EditButtonClicked += TelegramInputOptions_EditButtonClicked;
            // The closure captures this page, so it reads the current _viewModel on every call.
            _replaceRegisterTelegramResultBlocks = () => RegisterTelegramHelper.ReplaceRegisterTelegram(_viewModel.Model.SelectedCommunication, _viewModel.ViewModelRegisterTelegram);
        }

        #endregion

        #region EventHandler

        private void TelegramInputOptions_EditButtonClicked()
        {
            // Stored on SettingEditor so the input options page can find it after navigation;
            // NavigationSource is this page's own address for the way back.
            SettingEditor.TelegramInputOptionsConfiguration = new TelegramInputOptionsConfiguration
            {
                BreadCrumbHeader = _viewModel.BreadCrumbHeader,
                NavigationSource = "pack://application:,,,/View/Mockup/PageCommunicationOutputProfinet.xaml",
                ReplaceRegisterTelegramResultBlocks = _replaceRegisterTelegramResultBlocks,
                SupportsRegisterInput = true
            };
            NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageLevel2InputOptions.xaml"));
        }

        #endregion

        #region IPageBase

        public event OnPageClosed On_PageClose;

        /// <summary>
        /// The result is assigned before On_PageClose is raised, so subscribers see it.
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
        /// Leaves for the settings overview and prompts only when the detail settings have changes.
        /// </summary>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }

            // True means go ahead with navigation; None or Cancel set it false and the page stays
            // with its edits pending.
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
                // No changes means a false result, so the edit is cancelled, not ended.
                PageDialogResult = false;
            }

            if (navigationCanceled)
            {
                ApplyUserReply(PageDialogResult);
                NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
            }
        }

        /// <summary>
        /// On true, applies register telegrams and ends the edit on the communication and then its
        /// detail settings, marking the set as changed. On false, cancels both in the same order.
        /// </summary>
        private void ApplyUserReply(bool userReply)
        {
            if (userReply)
            {
                _replaceRegisterTelegramResultBlocks();
                RegisterTelegramHelper.ReplaceRegisterTelegram(_viewModel.Model.SelectedCommunication, _viewModel.ViewModelRegisterTelegram);
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.EndEdit();
                // Set on every commit, so the set counts as changed even if no value differs.
                SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true; // to configure save button input
            }
            else
            {
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.CancelEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.CancelEdit();
            }
        }

        /// <summary>
        /// Leaves for the settings list, or decides a navigation request from Navigating. Compared
        /// with the overview exit, it prompts on more kinds of change and, on Yes, also saves the
        /// settings version before leaving.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();

                // Only a navigation request carries a CancelNavigation flag; a button click passes
                // a control as sender.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    ((CancelNavigationEventArgs)sender).CancelNavigation = true;

                return;
            }

            var navigationCanceled = true;

            var communicationDetailHasChanges = _viewModel.Model.SelectedCommunication.DetailSettings.HasChanges;
            // Any one of detail, model or version changes is enough to prompt; e.g. only a changed
            // settings version still asks.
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
                    // A failed save keeps the page open and cancels a pending navigation request;
                    // the edits were already ended by ApplyUserReply just before.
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
        /// Commits after validation passes. Unlike the back paths, it passes true directly and
        /// leaves PageDialogResult unchanged.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            ApplyUserReply(true);
            NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Rolls back without checking validation, and leaves PageDialogResult unchanged.
        /// </summary>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            ApplyUserReply(false);
            NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Checking the box clears the telegrams in TelegramControl.
        /// </summary>
        void CheckBoxUseRegisters_Checked(object sender, RoutedEventArgs e)
        {
            TelegramControl.ResetTelegrams();
        }
    }
}
