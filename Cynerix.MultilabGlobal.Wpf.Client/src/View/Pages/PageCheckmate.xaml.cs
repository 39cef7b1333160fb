/*
 * Edits the CheckMate configuration that SettingEditor currently holds, through a
 * ViewModelCheckMate that is also the page's DataContext. Binding validation errors are counted
 * into the view model's HasValidationErrors. Every leaving path except ButtonCancel_Click first
 * checks that flag and Configuration.IsValid(). The paths then commit with EndEdit or discard with
 * CancelEdit, passing the set's parameter dictionary by ref. They navigate to the settings
 * overview or, after saving the version, to the settings list. Navigating sends a navigation away
 * from the page through the settings-list path, so that path can veto it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Pages
{
    /// <summary>
    /// Interaktionslogik für PageCheckmate.xaml
    /// </summary>
    public partial class PageCheckmate : Page, IPageBase, INavigating
    {
        /// <summary>
        /// Created in the constructor and also set as DataContext; Validation_Error reaches it
        /// through the DataContext cast.
        /// </summary>
        ViewModelCheckMate _viewModel;
        #region INavigating Member

        /// <summary>
        /// Passes the navigation arguments as the sender, so the handler can set CancelNavigation
        /// when validation fails, the prompt is cancelled or saving fails.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        #endregion

        /// <summary>
        /// Count of binding validation errors on the page, raised on Added and lowered on any other
        /// action.
        /// </summary>
        int _numberOfValidationErrors = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageCheckmate"/> class.
        /// </summary>
        public PageCheckmate()
        {
            // The view model gets null as its first argument and the CheckMate configuration that
            // SettingEditor currently holds as its second.
            _viewModel = new ViewModelCheckMate(null, SettingEditor.CurrentEditedCheckMateConfiguration);
            InitializeComponent();
            DataContext = _viewModel;
        }
        #region IPageBase Members
        
        /// <summary>
        /// Fires up when the View wants to close itself
        /// </summary>
        public event OnPageClosed On_PageClose;

        /// <summary>
        /// Consumed by the MainWindows so he can set the Dialog Result
        /// </summary>
        public bool PageDialogResult { get; set; }

        /// <summary>
        /// Offers all of the Pages so they can close them
        /// </summary>
        /// <param name="pageDialogResult"></param>
        public void ClosePage(bool pageDialogResult)
        {
            // Set before raising On_PageClose so handlers can read the result.
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }


        #endregion

        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            // While a binding error is shown or the configuration fails its own check, only a
            // warning appears and the page stays open untouched.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
                LightBoxUtils.GetValidationErrorsWarning();
            else
            {
                bool proceed = true;

                // Only changes of the page model or of the configuration trigger the prompt;
                // without them PageDialogResult is false and the edit is cancelled.
                if ((_viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges))
                {
                    // OK, None and Cancel leave the page open; No and Yes set PageDialogResult,
                    // which chooses between CancelEdit and EndEdit below.
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.OK:
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            proceed = false;
                            break;
                        case MessageBoxResult.No:
                            PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            PageDialogResult = true;
                            break;
                    }
                }

                else PageDialogResult = false;
                if (proceed)
                {
                    // Passed by ref as a local copy of the reference, so a reassignment inside
                    // EndEdit or CancelEdit reaches only this local, not
                    // SettingsDetails.Parameters.
                    Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<Cynerix.MultilabGlobal.Service.General.Place.Places, Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<int, MultilabGlobal.Service.General.DataEntities.UsedParameter>> pars = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters;
                    if (PageDialogResult)
                        _viewModel.Model.Configuration.EndEdit(ref pars);
                    else _viewModel.Model.Configuration.CancelEdit(ref pars);
                    // Returns to the overview without calling SaveSettingsVersion.
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        /// <summary>
        /// Besides the configuration's own changes, changes of the whole set and of its version
        /// also trigger the prompt; Yes saves the version before opening the settings list.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // Exact-type check: only a CancelNavigationEventArgs coming from Navigating is
                // vetoed; a button sender falls through.
                if (sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                bool proceed = true;

                // Despite its name, this covers only the page model and the CheckMate
                // configuration.
                bool communicationHasChanges = _viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges;
                if (communicationHasChanges || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.OK:
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            proceed = false;
                            // Cancelling the prompt during a navigation also vetoes it, so the
                            // page stays open.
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
                else //dont use lightbox
                    PageDialogResult = false;
                if (proceed)
                {
                    Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<Cynerix.MultilabGlobal.Service.General.Place.Places, Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<int, MultilabGlobal.Service.General.DataEntities.UsedParameter>> pars = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters;
                    if (PageDialogResult)
                    {
                        _viewModel.Model.Configuration.EndEdit(ref pars);
                        // The settings list opens only when saving succeeds; otherwise a pending
                        // navigation is vetoed and the page stays open with the edit already
                        // ended.
                        if (SettingEditor.SaveSettingsVersion())
                            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                        else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;
                    }
                    else
                    {
                        _viewModel.Model.Configuration.CancelEdit(ref pars);
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    }
                }
            }
        }        

        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            // Example: after three Added and three Removed events the count is back to 0, and
            // HasValidationErrors turns false.
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;

            else _numberOfValidationErrors--;
            ((ViewModelCheckMate)DataContext).HasValidationErrors = _numberOfValidationErrors > 0;
        }

        /// <summary>
        /// Discards the edit without validation or prompt and returns to the overview.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<Cynerix.MultilabGlobal.Service.General.Place.Places, Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<int, MultilabGlobal.Service.General.DataEntities.UsedParameter>> pars = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters;
            _viewModel.Model.Configuration.CancelEdit(ref pars);
            
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));

        }

        /// <summary>
        /// Commits after validation and returns to the overview, without a prompt and without
        /// saving the version.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }

            Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<Cynerix.MultilabGlobal.Service.General.Place.Places, Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<int, MultilabGlobal.Service.General.DataEntities.UsedParameter>> pars = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters;
            _viewModel.Model.Configuration.EndEdit(ref pars);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));

        }

    }
}
