/*
 * Lets the user edit the milliamp input communication settings of the setting set currently open
 * in SettingEditor, through a view model built from that set's model. The back, save and undo
 * handlers end in ApplyUserReply, which either commits (EndEdit) or reverts (CancelEdit) the
 * selected communication, its detail settings and the basic instrument setup before navigating
 * away. Every exit except undo first checks the view model's error flag and the IsValid results of
 * the model, its communication and the detail settings, and stays on the page with a warning when
 * any check fails. PageDialogResult carries the save-or-discard decision from the confirmation
 * dialog into ApplyUserReply.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for PageCommunicationInputMiliAmpIn.xaml
    /// </summary>
    public partial class PageCommunicationInputMiliAmpIn : Page, INavigating
    {
        //===========================================================================
        #region Private fields
        //===========================================================================
        private ViewModelCommunicationInputMiliAmpIn _viewModel;
        /// <summary>
        /// Count of binding validation errors currently active on the page, kept by Page_Error; for
        /// example, two errors added and one removed leave 1.
        /// </summary>
        int _numberOfValidationErrors = 0;
        #endregion

        public void Navigating(CustomEventArgs.CancelNavigationEventArgs e)
        {
            // Passes the navigation arguments as the sender, with null for the routed arguments,
            // so the handler can set CancelNavigation when validation fails, the user cancels, or
            // saving fails.
            ButtonBackSettingsList_Click(e, null);
        }

        //===========================================================================
        #region Public Properties
        //===========================================================================
        public ViewModelCommunicationInputMiliAmpIn ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        //===========================================================================
        #endregion
        //===========================================================================
        #region Constructor
        //===========================================================================
        public PageCommunicationInputMiliAmpIn()
        {
            InitializeComponent();
            // SettingEditor.CurrentEditedSetViewModel must already be set before this page is
            // constructed, because the view model is built from its model.
            _viewModel = new ViewModelCommunicationInputMiliAmpIn(SettingEditor.CurrentEditedSetViewModel.Model);
            DataContext = _viewModel;
        }
        #endregion
        //===========================================================================

        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.IsValid() || !_viewModel.Model.Communication.IsValid() ||
                !_viewModel.Model.Communication.DetailSettings.IsValid())
            {
                // Show message for user: There are validation errors which are not allowed to save.
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                // Stays true unless the user cancels the dialog; with nothing dirty the code
                // chooses discard without asking, so CancelEdit still runs.
                bool returnToPage = true;

                //user did not change anything... do nothing in case nothing is dirty
                if (_viewModel.Model.HasChanges || _viewModel.Model.Communication.HasChanges || _viewModel.Model.Communication.DetailSettings.HasChanges)
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        // A dismissed dialog (None) is treated like Cancel: the page stays open
                        // and no edit is committed or reverted.
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            returnToPage = false;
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

                if (returnToPage)
                {
                    // The decision is applied before navigating, so the overview page sees either
                    // committed or reverted values.
                    ApplyUserReply(PageDialogResult);
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        private void ApplyUserReply(bool userReply)
        {
            if (userReply)
            {
                // Commits all three edited objects and marks the set model as changed, so the
                // later settings list save sees it as dirty; the else branch reverts the same
                // three objects.
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true;
            }
            else
            {
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.CancelEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.CancelEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.CancelEdit();
            }
        }

        /// <summary>
        /// Go to setting list, ask always when neccessary about saving changes.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.IsValid() || !_viewModel.Model.Communication.IsValid() ||
                !_viewModel.Model.Communication.DetailSettings.IsValid())
            {
                // Show message for user: There are validation errors which are not allowed to save.
                LightBoxUtils.GetValidationErrorsWarning();
                // The exact type check matches only calls made through Navigating; button clicks
                // pass the button as the sender and are not cancelled.
                if (sender != null && sender.GetType() == typeof(CustomEventArgs.CancelNavigationEventArgs))
                {
                    (sender as CustomEventArgs.CancelNavigationEventArgs).CancelNavigation = true;
                }
            }
            else
            {
                bool returnToPage = true;

                //needed to modify parameter and restore inside
                dynamic ownerModel = _viewModel.OwnerModel;

                //user did not change anything... do nothing in case nothing is dirty
                if (_viewModel.Model.HasChanges || _viewModel.Model.Communication.HasChanges || _viewModel.Model.Communication.DetailSettings.HasChanges
                    || ownerModel.HasChanges || ownerModel.SettingsVersion.HasChanges || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges
                    || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            returnToPage = false;
                            // Cancelling the dialog during a navigation also cancels that
                            // navigation, so the page stays open.
                            if (sender.GetType() == typeof(CustomEventArgs.CancelNavigationEventArgs))
                            {
                                (sender as CustomEventArgs.CancelNavigationEventArgs).CancelNavigation = true;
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

                // When the owner model is null, nothing is committed, reverted or navigated.
                if (returnToPage && ownerModel != null)
                {
                    if (!PageDialogResult)
                    {
                        // On discard, the owner model is reverted before the three objects in
                        // ApplyUserReply.
                        ownerModel.CancelEdit();
                    }

                    if (returnToPage) // return to settings list
                    {
                        ApplyUserReply(PageDialogResult);
                        if (PageDialogResult)
                        {
                            // On Yes, the settings version is saved, and navigation happens only
                            // if the save returns true; otherwise a pending navigation is
                            // cancelled and the page remains.
                            if (Classes.SettingEditor.SaveSettingsVersion())
                                NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                            else if (sender != null && sender.GetType() == typeof(CustomEventArgs.CancelNavigationEventArgs))
                                (sender as CustomEventArgs.CancelNavigationEventArgs).CancelNavigation = true;
                        }
                        else
                            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    }
                }
            }
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Save skips the confirmation dialog and commits whenever all validation passes, even
            // if nothing changed.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.IsValid() || !_viewModel.Model.Communication.IsValid() ||
                !_viewModel.Model.Communication.DetailSettings.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            this.PageDialogResult = true;
            ApplyUserReply(true);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            // Undo reverts without validation or confirmation, so it always returns to the
            // overview.
            this.PageDialogResult = false;
            ApplyUserReply(false);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        #region INavigating Event Handlers

        public event OnPageClosed On_PageClose;

        public void ClosePage(bool pageDialogResult)
        {
            // PageDialogResult is set before the event is raised so that handlers of On_PageClose
            // can read the outcome.
            this.PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }

        public bool PageDialogResult { get; set; }

        #endregion

        private void Page_Error(object sender, ValidationErrorEventArgs e)
        {
            // Added increments and any other action decrements, so the count follows controls
            // entering and leaving an error state.
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            // The view model's input error flag is true while at least one binding error remains.
            _viewModel.UserInterfaceInputError = (_numberOfValidationErrors > 0);
        }
    }
}
