/*
 * Code-behind for a WPF page that edits the Ethernet output communication of the settings set held
 * in SettingEditor.CurrentEditedSetViewModel. The constructor builds the view model from that set.
 * Back, save and undo handlers run the same validity check. Where changes exist they ask whether
 * to save, then commit or roll back the edit scopes through ApplyUserReply before navigating.
 * Outside navigation is routed through the settings-list back handler so it can be cancelled, and
 * small input handlers filter digits, step focus across IP boxes and count binding validation
 * errors.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Ethernet output communication settings page.
    /// </summary>
    public partial class PageCommunicationOutputEthernet : Page, IPageBase, INavigating
    {
        /// <summary>
        /// The navigation args are passed as the sender, so the back logic can set CancelNavigation
        /// when validation fails, the user cancels, or saving fails.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }
        #region Fields

        /// <summary>
        /// Stays null when App.Current is null, and every handler below dereferences it.
        /// </summary>
        private ViewModelCommunicationOutputEthernet _viewModel;

        /// <summary>
        /// Number of validation errors
        /// </summary>
        private int _numberOfValidationErrors = 0;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public PageCommunicationOutputEthernet()
        {
            InitializeComponent();
            TelegramInputOptions.EditButtonClicked += TelegramInputOptions_EditButtonClicked;
            if (App.Current != null)
            {
                // The telegrams are handed over as a list materialized by ToList at construction
                // time.
                _viewModel = new ViewModelCommunicationOutputEthernet(Classes.SettingEditor.CurrentEditedSetViewModel.Model, Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Telegrams.ToList());
                this.DataContext = _viewModel;
            }
        }

        #endregion
        #region Eventhandlers
        /// <summary>
        /// Handles the Click event of the ButtonBack control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            // Any failing check shows the warning and keeps the user on the page without touching
            // the edit scopes.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.IsValid() || !_viewModel.Model.SelectedCommunication.IsValid() || !_viewModel.Model.SelectedCommunication.DetailSettings.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                bool navigate = true;
                // This back button prompts only for changes in the model, the selected
                // communication and its detail settings. The settings-list handler checks a wider
                // set.
                if (_viewModel.Model.HasChanges || _viewModel.Model.SelectedCommunication.HasChanges || _viewModel.Model.SelectedCommunication.DetailSettings.HasChanges)
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        // A dismissed dialog (None) and Cancel both keep the page. No means
                        // discard and Yes means commit.
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            navigate = false;
                            break;
                        case MessageBoxResult.No:
                            PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            PageDialogResult = true;
                            break;
                        default:
                            break;
                    }

                else
                    PageDialogResult = false;

                if (navigate)
                {

                    ApplyUserReply(PageDialogResult);
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }
        /// <summary>
        /// Apply user reply on Telegram detail settings according to userReply
        /// </summary>
        /// <param name="userReply"></param>
        private void ApplyUserReply(bool userReply)
        {
            // True ends the three edit scopes and marks the whole set model as changed. False
            // cancels the same three scopes.
            if (userReply)
            {
                Classes.SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.EndEdit();
                Classes.SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.EndEdit();
                Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.EndEdit();
                Classes.SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true;
            }
            else
            {
                Classes.SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.CancelEdit();
                Classes.SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.CancelEdit();
                Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.CancelEdit();
            }
        }


        /// <summary>
        /// Handles the Click event of the ButtonBack control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.IsValid() || !_viewModel.Model.SelectedCommunication.IsValid() || !_viewModel.Model.SelectedCommunication.DetailSettings.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // The check is on the exact type, so args of a derived type would not have
                // navigation cancelled.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                bool navigate = true;
                // Dynamic binding resolves HasChanges, SettingsVersion and CancelEdit at run time,
                // so a missing member throws rather than failing to compile.
                dynamic ownerModel = _viewModel.OwnerModel;
                // Besides this page's models, changes to the owner model, its settings version,
                // and the edited set's model and settings version also trigger the save prompt.
                if (_viewModel.Model.HasChanges || _viewModel.Model.SelectedCommunication.HasChanges || _viewModel.Model.SelectedCommunication.DetailSettings.HasChanges || ownerModel.HasChanges || ownerModel.SettingsVersion.HasChanges || Classes.SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || Classes.SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            navigate = false;
                            // Unlike the validation branch, the sender is not checked for null
                            // here.
                            if (sender.GetType() == typeof(CancelNavigationEventArgs))
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                            break;
                        case MessageBoxResult.No:
                            PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            PageDialogResult = true;
                            break;
                        default:
                            break;
                    }


                else
                    PageDialogResult = false;

                // When the owner model is null, no edits are applied and no navigation happens.
                if (navigate && ownerModel != null)
                {
                    if (!PageDialogResult)
                    {
                        // Discarding rolls back the owner model first, then ApplyUserReply cancels
                        // the inner scopes.
                        ownerModel.CancelEdit();
                    }
                    if (navigate)
                    {

                        ApplyUserReply(PageDialogResult);
                        if (PageDialogResult)
                        {
                            // On Yes the set is persisted. The page goes to the settings list only
                            // if SaveSettingsVersion returns true. Otherwise it stays, and pending
                            // navigation is cancelled.
                            if (Classes.SettingEditor.SaveSettingsVersion())
                                NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                            else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                        }
                        else
                            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    }
                }
            }
        }

        /// <summary>
        /// Validates and then commits without asking, because the user asked to save.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.IsValid() || !_viewModel.Model.SelectedCommunication.IsValid() || !_viewModel.Model.SelectedCommunication.DetailSettings.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            PageDialogResult = true;
            ApplyUserReply(PageDialogResult);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Reverts all three edit scopes without validation and returns to the overview.
        /// </summary>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            PageDialogResult = false;
            ApplyUserReply(PageDialogResult);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        public event OnPageClosed On_PageClose;
        /// <summary>
        /// The event is invoked directly, so a handler must be attached before ClosePage is called.
        /// </summary>
        public void ClosePage(bool pageDialogResult)
        {
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }

        /// <summary>
        /// Shared by the back, save and undo handlers: true means commit, false means discard.
        /// </summary>
        public bool PageDialogResult { get; set; }
        #endregion
        #region Input Constrollers
        /// <summary>
        /// Blocks the typed text when any character is not numeric. Char.IsNumber also accepts
        /// Unicode numerals other than 0–9, such as fraction signs.
        /// </summary>
        private void PreviewNumericTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !AreAllValidNumericChars(e.Text);
            OnPreviewTextInput(e);
        }
        /// <summary>
        /// An empty string passes, because the loop never runs.
        /// </summary>
        private bool AreAllValidNumericChars(string str)
        {
            foreach (char c in str)
            {
                if (!Char.IsNumber(c)) return false;
            }

            return true;
        }
        private void TelegramInputOptions_EditButtonClicked()
        {
            // The settings are stored on the shared SettingEditor so the input-options page can
            // show this breadcrumb and navigate back here. Register input is switched off for this
            // page.
            Classes.SettingEditor.TelegramInputOptionsConfiguration = new TelegramInputOptionsConfiguration()
            {
                BreadCrumbHeader = _viewModel.BreadCrumbHeader,
                NavigationSource = "pack://application:,,,/View/Mockup/PageCommunicationOutputEthernet.xaml",
                SupportsRegisterInput = false
            };
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageLevel2InputOptions.xaml"));
        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Once a focused box holds three characters, for example "192", focus moves to the
            // next TextBox in the same StackPanel. The IsFocused check ignores text set while the
            // box is not focused.
            if ((sender as TextBox).IsFocused && (sender as TextBox).Text.Length == 3)
            {
                List<TextBox> elements = (WPFUtils.FindVisualChildren<TextBox>(WPFUtils.FindParent<StackPanel>(sender as TextBox))).ToList();
                // The last box in the panel has no successor, so focus stays there.
                for (int i = 0; i < elements.Count; i++)
                    if (elements[i] == sender as TextBox && i < (elements.Count - 1))
                    {
                        elements[i + 1].Focus();
                        return;
                    }
            }
        }
        /// <summary>
        /// Selecting everything on focus lets new typing replace the whole value.
        /// </summary>
        private void IpBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
        private void IpBox_GotMouseCapture(object sender, MouseEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// Each Added event raises the count and every other action lowers it. For example, two
        /// additions and one removal leave 1, so HasValidationErrors stays true.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else _numberOfValidationErrors--;
            _viewModel.HasValidationErrors = _numberOfValidationErrors > 0;
        }
        #endregion
    }
}
