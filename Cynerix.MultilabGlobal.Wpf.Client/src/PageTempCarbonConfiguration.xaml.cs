/*
 * Lets the user edit the TempCarbonConfiguration of the setting set currently open in the shared
 * SettingEditor state, for that set's selected place. The constructor builds the view model from
 * that shared state and snapshots the application's two display models. Each way out of the page
 * either commits with EndEdit or rolls back with CancelEdit. A rollback also restores the display
 * snapshots and merges the restored display settings back into the place's evaluation links. A
 * counter fed by binding validation events blocks both back paths while any field is invalid, and
 * the Navigating hook reuses the settings-list path so it can cancel navigation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for PageTempCarbonConfiguration.xaml
    /// </summary>
    public partial class PageTempCarbonConfiguration : Page, IPageBase, INavigating
    {
        /// <summary>
        /// Created in the constructor; its Model.Configuration is what the back handlers validate,
        /// commit or cancel.
        /// </summary>
        private ViewModelTempCarbonConfiguration _viewModel;

        /// <summary>
        /// Sends the navigation into the settings-list back handler with the event args as sender,
        /// so that handler can set CancelNavigation and keep the user on this page.
        /// </summary>
        public void Navigating(Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        public PageTempCarbonConfiguration()
        {
            // All inputs come from SettingEditor.CurrentEditedSetViewModel, so an edited set must
            // be open before this page is constructed.
            _viewModel = new ViewModelTempCarbonConfiguration(SettingEditor.CurrentEditedSetViewModel.Model, SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration, SettingEditor.CurrentEditedSetViewModel.SelectedPlace);
            InitializeComponent();
            DataContext = _viewModel;

            // A backup is made only when none exists, so an older pending snapshot is kept rather
            // than overwritten by the current, possibly edited, state.
            if (!SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.HasBackUp())
                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.CreateBackUp();

            if (!SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.HasBackUp())
                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.CreateBackUp();
        }

        /// <summary>
        /// Counts live binding errors: Added increments and any other action decrements. For
        /// example, two errors added and then one removed leaves 1, so HasValidationErrors stays
        /// true.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            (this.DataContext as ViewModelTempCarbonConfiguration).HasValidationErrors = _numberOfValidationErrors > 0;
        }
        /// <summary>
        /// Only changed by Validation_Error; it starts at 0 because the page opens with no binding
        /// errors.
        /// </summary>
        private int _numberOfValidationErrors = 0;

        /// <summary>
        ///  Return with single setting's properties
        /// </summary>
        private void ButtonBackOnce_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Leaving is refused while bound fields are invalid or the configuration fails its own
            // IsValid check.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }

            bool wasActionSuccessful = true;

            // The save prompt only appears when the view model's model or its configuration
            // reports changes. With no changes the result is false, which takes the rollback path.
            if (_viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    // A dismissed or cancelled prompt keeps the user on the page and leaves the
                    // edit open.
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        wasActionSuccessful = false;
                        break;
                    case MessageBoxResult.No:
                        PageDialogResult = false;
                        break;
                    // Any other answer, such as Yes, commits.
                    default:
                        PageDialogResult = true;
                        break;
                }
            }
            else
                PageDialogResult = false;

            if (wasActionSuccessful)
            {
                // The selected place's parameters are passed by ref to every EndEdit and
                // CancelEdit call below, so those calls may replace the entry held in this local.
                var parametersForPlace = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];

                if (PageDialogResult)
                {
                    // Commits both the view model configuration and the set's
                    // TempCarbonConfiguration, then drops both display backups so the next visit
                    // takes a fresh snapshot.
                    _viewModel.Model.Configuration.EndEdit(ref parametersForPlace);
                    SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration.EndEdit(ref parametersForPlace);
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                }
                else
                {
                    // Read before the rollback because both merge calls below need the application
                    // type.
                    int placeApplicationTypeId = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
		
                    _viewModel.Model.Configuration.CancelEdit(ref parametersForPlace);
                    SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration.CancelEdit(ref parametersForPlace);

                    // Restores the display model, then merges it into the selected place's
                    // evaluation links and stores the result, so the links match the restored
                    // display settings.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], placeApplicationTypeId);
		
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                    
                    // The remote display merges the scoreboard evaluation links for the same
                    // place; its result is not assigned anywhere.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_viewModel.SelectedPlace], placeApplicationTypeId);
                }
                NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
            }
        }

        /// <summary>
        ///  Return with single settings set
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same guard as the overview path. When called through the Navigating hook, the sender
            // is the navigation args, and flagging it stops the pending navigation.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();

                if (sender != null && sender.GetType() == typeof(Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs))
                    (sender as Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs).CancelNavigation = true;
                return;
            }

            bool wasActionSuccessful = true;

            // Unlike the overview path, changes to the whole set and to its SettingsVersion also
            // count, because this exit saves the set version.
            if (_viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        wasActionSuccessful = false;
                        // A cancelled prompt during hooked navigation also blocks that navigation.
                        if (sender.GetType() == typeof(Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs))
                            (sender as Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs).CancelNavigation = true;
                        break;
                    case MessageBoxResult.No:
                        PageDialogResult = false;
                        break;
                    default:
                        PageDialogResult = true;
                        break;
                }
            }
            else
                PageDialogResult = false;

            if (wasActionSuccessful)
            {
                var parametersForPlace = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];

                if (PageDialogResult)
                {
                    _viewModel.Model.Configuration.EndEdit(ref parametersForPlace);
                    SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration.EndEdit(ref parametersForPlace);
                    // Navigates to the list only when SaveSettingsVersion succeeds. If it fails
                    // and the call came from the hook, navigation is cancelled so the user stays
                    // here.
                    if (SettingEditor.SaveSettingsVersion())
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    else if (sender != null && sender.GetType() == typeof(Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs))
                        (sender as Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs).CancelNavigation = true;
                }
                else
                {
                    // The rollback mirrors the overview path but returns to the settings list.
                    int placeApplicationTypeId = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;

                    _viewModel.Model.Configuration.CancelEdit(ref parametersForPlace);
                    SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration.CancelEdit(ref parametersForPlace);

                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], placeApplicationTypeId);
		
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
		
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_viewModel.SelectedPlace], placeApplicationTypeId);
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                }
            }
        }


        /// <summary>
        ///   Go back to PageSettingsOverview, without saving
        /// </summary>
        private void ButtonUndo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Undo asks nothing and skips validation. It cancels the view model configuration,
            // restores both display backups and returns to the overview.
            var parametersForPlace = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
            _viewModel.Model.Configuration.CancelEdit(ref parametersForPlace);

            int placeApplicationTypeId = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
            // The scoreboard links are indexed by the application's Place, while the evaluation
            // links use the view model's SelectedPlace.
            Cynerix.MultilabGlobal.Service.General.Place.Places selectedPlace = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.Place;

            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], placeApplicationTypeId);

            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();

            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[selectedPlace], placeApplicationTypeId);

            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));

        }
        #region IPageBase implementation

        /// <summary>
        /// Raised by ClosePage with this page as argument.
        /// </summary>
        public event OnPageClosed On_PageClose;

        /// <summary>
        /// True means commit and false means roll back; the back handlers set it from the save
        /// prompt before acting on it.
        /// </summary>
        public bool PageDialogResult
        {
            get;
            set;
        }


        /// <summary>
        /// Stores the result before raising On_PageClose, so handlers can read PageDialogResult.
        /// </summary>
        public void ClosePage(bool pageDialogResult)
        {
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }

        #endregion
    }
}
