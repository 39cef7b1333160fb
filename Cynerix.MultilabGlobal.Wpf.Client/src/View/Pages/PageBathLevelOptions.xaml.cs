/*
 * Edits the bath level configuration and the communication settings of the settings set that
 * SettingEditor currently holds, through a ViewModelBathLevelOptions that is also the page's
 * DataContext. Binding validation errors are counted into the view model's HasValidationErrors.
 * Every leaving path except ButtonCancel_Click first checks that flag and
 * BathLevelConfig.IsValid(). The leaving paths then either commit with EndEdit or discard with
 * CancelEdit, pass the set's parameter dictionary by ref, and navigate to the settings overview or
 * to the settings list. Navigating reuses the settings-list path, so a navigation away from the
 * page goes through the same checks and can be cancelled.
 */
using System;
using System.Linq;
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
    /// Interaktionslogik für PageBathLevelOptions.xaml
    /// </summary>
    public partial class PageBathLevelOptions : Page, IPageBase, INavigating
    {
        /// <summary>
        /// View model created in the constructor and assigned as DataContext; Validation_Error
        /// reaches the same object through the DataContext cast.
        /// </summary>
        ViewModelBathLevelOptions _viewModel;
        #region INavigating Member

        /// <summary>
        /// Hands the navigation arguments in as the sender, so ButtonBackSettingsList_Click can set
        /// CancelNavigation on them when validation fails, the user cancels the prompt or saving
        /// fails.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        #endregion

        /// <summary>
        /// Running count of binding validation errors on the page; it rises on Added and falls on
        /// any other action, so it returns to 0 only once each added error has been reported as
        /// removed.
        /// </summary>
        int _numberOfValidationErrors = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageBathLevelOptions"/> class.
        /// </summary>
        public PageBathLevelOptions()
        {
            // Built from the bath level configuration and settings details that SettingEditor
            // currently holds, before InitializeComponent runs.
            _viewModel = new ViewModelBathLevelOptions(SettingEditor.CurrentEditedBathlevelConfiguration, SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails);
            InitializeComponent();
            DataContext = _viewModel;
            // In single-station mode the second station column and its separator collapse to zero
            // width; this has to follow InitializeComponent, which creates the named columns.
            if (SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.StationMode == MultilabGlobal.Service.General.Enums.InstrumentMode.SingleStationMode)
            {
                ColumnStation2.Width = ColumnStation2Seperator.Width = new GridLength(0d);
            }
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
            // The result is stored before the event is raised so handlers of On_PageClose can read
            // it.
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }
        #endregion

        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            // Example: two errors added and one removed leave the count at 1, so
            // HasValidationErrors stays true until the last one is removed.
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;

            else _numberOfValidationErrors--;
            ((ViewModelBathLevelOptions)DataContext).HasValidationErrors = _numberOfValidationErrors > 0;
        }

        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            // Leaving is blocked while any binding error is shown or the configuration fails its
            // own check; only the warning is shown, and nothing is committed or discarded.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.BathLevelConfig.IsValid())
                LightBoxUtils.GetValidationErrorsWarning();
            else
            {
                bool proceed = true;

                // The prompt appears only when the page model, the bath level configuration or any
                // communication setting reports changes; otherwise PageDialogResult is false and
                // the edit is discarded without asking.
                if ((_viewModel.Model.HasChanges || _viewModel.Model.BathLevelConfig.HasChanges) || 
                    _viewModel.Model.Details.CommunicationSettings.Any(c => c.HasChanges))
                {
                    // OK, None and Cancel keep the user on the page; No and Yes set
                    // PageDialogResult, which picks CancelEdit or EndEdit below.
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
                    // The parameter dictionary is read into a local and passed by ref, so a
                    // reassignment inside EndEdit or CancelEdit changes only this local, not
                    // SettingsDetails.Parameters.
                    Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<Cynerix.MultilabGlobal.Service.General.Place.Places, Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<int, MultilabGlobal.Service.General.DataEntities.UsedParameter>> pars = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters;
                    if (PageDialogResult)
                    {
                        // The bath level configuration and each communication setting end their
                        // edit together, in the same direction.
                        _viewModel.Model.BathLevelConfig.EndEdit(ref pars);
                        _viewModel.Model.Details.CommunicationSettings.ForEach(c => c.EndEdit());                            
                    }
                    else
                    {
                        _viewModel.Model.BathLevelConfig.CancelEdit(ref pars);
                        _viewModel.Model.Details.CommunicationSettings.ForEach(c => c.CancelEdit());
                    }

                    // Returns to the overview; this path does not call SaveSettingsVersion.
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        /// <summary>
        /// Unlike ButtonBackOnce_Click, this path also counts unsaved changes of the whole set and
        /// of its version, and on Yes it saves the version before opening the settings list. The
        /// sender is either the clicked element or, through Navigating, a
        /// CancelNavigationEventArgs.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.BathLevelConfig.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // The exact-type check matches only a CancelNavigationEventArgs instance itself;
                // for a button click the sender is the button and nothing is cancelled.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                bool proceed = true;

                // Despite its name, this flag also covers the page model and the bath level
                // configuration, not only the communication settings.
                bool communicationHasChanges = _viewModel.Model.HasChanges || _viewModel.Model.BathLevelConfig.HasChanges || _viewModel.Model.Details.CommunicationSettings.Any(c => c.HasChanges);
                if ( communicationHasChanges || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                {
                    // Cancelling the prompt also vetoes a pending navigation, so the user stays on
                    // the page.
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.OK:
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            proceed = false;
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
                        _viewModel.Model.BathLevelConfig.EndEdit(ref pars);
                        _viewModel.Model.Details.CommunicationSettings.ForEach(c => c.EndEdit());                            
                        // The settings list opens only when saving succeeds; on failure a pending
                        // navigation is vetoed and the page stays open with the edits already
                        // ended.
                        if (SettingEditor.SaveSettingsVersion())
                            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                        else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;
                    }
                    else
                    {
                        _viewModel.Model.BathLevelConfig.CancelEdit(ref pars);
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    }
                }
            }
        }

        /// <summary>
        /// Discards all edits without validation or prompt and returns to the overview.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<Cynerix.MultilabGlobal.Service.General.Place.Places, Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<int, MultilabGlobal.Service.General.DataEntities.UsedParameter>> pars = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters;
            _viewModel.Model.BathLevelConfig.CancelEdit(ref pars);
            _viewModel.Model.Details.CommunicationSettings.ForEach(c => c.CancelEdit());
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));

        }

        /// <summary>
        /// Commits only when validation passes, then returns to the overview; unlike
        /// ButtonBackSettingsList_Click, it neither prompts nor calls SaveSettingsVersion.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.BathLevelConfig.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }

            Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<Cynerix.MultilabGlobal.Service.General.Place.Places, Cynerix.MultilabGlobal.CustomCollections.SerializableDictionary<int, MultilabGlobal.Service.General.DataEntities.UsedParameter>> pars = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters;
            _viewModel.Model.BathLevelConfig.EndEdit(ref pars);
            _viewModel.Model.Details.CommunicationSettings.ForEach(c => c.EndEdit());
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));

        }
    }
}
