using Cynerix.MultilabGlobal.Wpf.Client.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using static Cynerix.MultilabGlobal.Wpf.Client.Classes.SettingEditor;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaktionslogik für PageCommunicationOutputMilliAmpOut.xaml
    /// </summary>
    public partial class PageCommunicationOutputMilliAmpOut : Page, INavigating
    {
        private ViewModelCommunicationOutputMilliAmpOut _viewModel;
        private int _numberOfValidationErrors;

        /// <summary>
        /// Navigating an event handler to cancel the navigation to a page
        /// </summary>
        /// <param name="e"></param>
        public void Navigating(CancelNavigationEventArgs e)
        {
            // Passes the navigation args as the sender so that leaving through navigation gets the
            // same validation and save prompt as the back-to-list button; that handler cancels the
            // navigation when the page must stay.
            ButtonBackSettingsList_Click(e, null);
        }

        public ViewModelCommunicationOutputMilliAmpOut ViewModel
        {
            get { return this._viewModel; }
            set { this._viewModel = value; }
        }

        public PageCommunicationOutputMilliAmpOut()
        {
            InitializeComponent();
            // The view model wraps the shared CurrentEditedSetViewModel.Model, so edits on this
            // page act on that shared set.
            this._viewModel = new ViewModelCommunicationOutputMilliAmpOut(CurrentEditedSetViewModel.Model);
            this.DataContext = this._viewModel;
        }


        /// <summary>
        /// Handles the ButtonBackOnce click event. This will call the modification dialog to display a dialog with three buttons (Save, Cancel and No). The
        /// appropriate closing method is called.
        /// This is the Event Handler of pageModificationDialog. EventArgs e will contain with the Enum MessageBoxResult the result of the modification dialog started.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            Boolean bExitPage = true;
            // The same four checks as on the back-to-list button; any failure keeps the user on
            // this page.
            if (!(!_viewModel.HasValidationErrors) || !(_viewModel.Model.IsValid()) || !(_viewModel.Model.Communication.IsValid()) || (!(_viewModel.Model.Communication.DetailSettings.IsValid())))
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                // Show the modification dialog only if the used did any modifications
                if ((_viewModel.Model.HasChanges || _viewModel.Model.Communication.HasChanges) || (_viewModel.Model.Communication.DetailSettings.HasChanges))
                {
                    // Any result other than those listed leaves bExitPage true and
                    // PageDialogResult at its last value.
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            bExitPage = false;
                            break;
                        case MessageBoxResult.No:
                            this.PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            this.PageDialogResult = true;
                            break;
                    }
                }
                else
                {
                    // With no changes the edit is closed by discarding, so CancelEdit runs on
                    // unchanged objects.
                    this.PageDialogResult = false;
                }

                if (bExitPage == true)
                {
                    ApplyUserReply(this.PageDialogResult);

                    // Navigate to page overview
                    NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        /// <summary>
        /// Handles the users confirmation or cancelation of all modifications to the settings and sets the USerControls properties and its bindings accordingly
        /// </summary>
        /// <param name="userReply"></param>
        private void ApplyUserReply(Boolean userReply)
        {
            if (userReply)
            {
                // Commits the three objects in this order: communication, its detail settings,
                // then the basic instrument setup.
                CurrentEditedSetViewModel.Model.SelectedCommunication.EndEdit();
                CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.EndEdit();
                CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.EndEdit();

                // The edited set is marked changed so the back-to-list path counts these committed
                // edits when deciding whether to ask about saving.
                CurrentEditedSetViewModel.Model.HasChanges = true;
            }
            else
            {
                // Reverts the same three objects that the commit branch ends.
                CurrentEditedSetViewModel.Model.SelectedCommunication.CancelEdit();
                CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.CancelEdit();
                CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.CancelEdit();
            }
        }

        /// <summary>
        /// Handles the ButtonBackSettingsList click event. This will call the modification dialog to display a dialog with three buttons (Save, Cancel and No). The
        /// appropriate closing method is called.
        /// This is the Event Handler of pageModificationDialog. EventArgs e will contain with the Enum MessageBoxResult the result of the modification dialog started.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            // HasValidationErrors or any of the three IsValid checks failing blocks leaving. The
            // warning is shown, and a pending navigation is cancelled so the page stays open.
            if (!(!_viewModel.HasValidationErrors) || !(_viewModel.Model.IsValid()) || !(_viewModel.Model.Communication.IsValid()) || (!(_viewModel.Model.Communication.DetailSettings.IsValid())))
            {
                LightBoxUtils.GetValidationErrorsWarning();

                // Do not do the necessary data binding as long as the validation errors exist.
                if (sender != null)
                    if (sender.GetType() == typeof(Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs))
                        (sender as Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                // This check is wider than the one on the back-once button: it also covers the
                // owner model, both settings versions and the whole edited set, because this path
                // may save the settings version.
                Boolean bExitPage = true;

                // Show the modification dialog only if the used did any modifications
                if (_viewModel.Model.HasChanges || _viewModel.Model.Communication.HasChanges || _viewModel.Model.Communication.DetailSettings.HasChanges || ((ModelSettingsOverview)_viewModel.OwnerModel).HasChanges || ((ModelSettingsOverview)_viewModel.OwnerModel).SettingsVersion.HasChanges || CurrentEditedSetViewModel.ModelHasChanges || CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                {

                    // None or Cancel keep the page open and cancel a pending navigation; No
                    // discards the edits; Yes applies them.
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            bExitPage = false;
                            if (sender.GetType() == typeof(Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs))
                                (sender as Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs).CancelNavigation = true;
                            break;
                        case MessageBoxResult.No:
                            this.PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            this.PageDialogResult = true;
                            break;
                    }
                }
                else
                {
                    this.PageDialogResult = false;
                }


                // With no owner model, nothing is applied or discarded and no navigation happens,
                // even after Yes or No.
                if (_viewModel.OwnerModel != null)
                {
                    if (bExitPage == true)
                    {
                        if (!(this.PageDialogResult))
                        {
                            // On discard, the owner model is rolled back as well, before the three
                            // edited objects are.
                            ((ModelSettingsOverview)_viewModel.OwnerModel).CancelEdit();
                        }

                        if (bExitPage)
                        {
                            // EndEdit commits before SaveSettingsVersion runs. If saving returns
                            // false, the page stays open with the edits already committed.
                            ApplyUserReply(this.PageDialogResult);

                            // leaving page via button back to list
                            if (this.PageDialogResult)
                            {
                                // Save any modifications
                                if (CurrentEditedSetViewModel.SaveSettingsVersion())
                                    // Navigate back to SettingsList
                                    NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                                else if (sender != null && sender.GetType() == typeof(Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs))
                                    (sender as Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs).CancelNavigation = true;
                            }
                            else
                            {
                                // Navigate back to SettingsList
                                NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves all data wit ha call to applyUserReply(true)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (!(!_viewModel.HasValidationErrors) || !(_viewModel.Model.IsValid()) || !(_viewModel.Model.Communication.IsValid()) || (!(_viewModel.Model.Communication.DetailSettings.IsValid())))
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            // Commits straight away, without the confirmation prompt that the back buttons use.
            this.PageDialogResult = true;
            ApplyUserReply(true);

            // Navigate to page overview
            NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Does not save data and restores the state to before editing.
        /// by calling applyUserReply(false)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            // Reverts without a prompt, whatever the validation state.
            this.PageDialogResult = false;
            ApplyUserReply(false);

            // Navigate to page overview
            NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        public event OnPageClosed On_PageClose;

        /// <summary>
        /// Close the page by raising an OnPageClose Event. The PageDialog result will be set to true (saved) or false (deleted)
        /// </summary>
        /// <param name="pageDialogResult"></param>
        public void ClosePage(Boolean pageDialogResult)
        {
            this.PageDialogResult = pageDialogResult;
            // Needs at least one subscriber; invoking a null event field throws
            // NullReferenceException.
            On_PageClose.Invoke(this);
        }

        /// <summary>
        /// Page dialog result which determines if the page changes are to be accepted or deleted
        /// </summary>
        public Boolean PageDialogResult { get; set; }


        /// <summary>
        /// Event Handler for validation errors. Use to set the _numberOfValidationErrors. Whenever there are validation errors, the _numberOfValidationErrors will be 1 or greater, 
        /// otherwhise 0. This flag is then passed on to the ViewModel for bindings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Error(object sender, ValidationErrorEventArgs e)
        {
            // Validation.Error bubbles here from bindings that raise it. Added increments the
            // count and any other action decrements it, so two invalid fields give 2, and fixing
            // one leaves 1.
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            // The flag stays true until every reported error has been removed.
            _viewModel.UserInterfaceInputError = _numberOfValidationErrors > 0 ? true : false;
        }   
    }
}
