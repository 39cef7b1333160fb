/*
 * Edits the basic instrument setup of the settings set held by
 * SettingEditor.CurrentEditedSetViewModel, using edit sessions plus explicit backups of the Place1
 * and Place2 input settings. The constructor opens edit sessions on the instrument information and
 * the basic setup, snapshots both place inputs and remembers the temperature mode on entry. Each
 * exit handler then either commits (EndEdit, drop backups, mark the model changed) or reverts
 * (CancelEdit, restore and drop backups, cancel scoreboard edits) and navigates away. Leaving with
 * changes asks for save confirmation, then asks again if the temperature mode differs from the
 * entry value.
 */
using System; 
using System.Windows; 
using System.Windows.Controls; 
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs; 
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel; 
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface; 
using Cynerix.MultilabGlobal.Wpf.Client.View.Base; 
using System.Collections.Generic; 
using Cynerix.MultilabGlobal.Service.General.Place; 
using Cynerix.MultilabGlobal.Service.General.DataEntities;  
using Cynerix.MultilabGlobal.Wpf.Client.Classes; 
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup; 
using Cynerix.MultilabGlobal.Wpf.Client.Properties; 
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers; 
using Cynerix.MultilabGlobal.Service.General.Enums; 

namespace Cynerix.MultilabGlobal.Wpf.Client
{

    /// <summary>
    /// Page allow to define the basic instrument setup
    /// </summary>
    public partial class PageBasicInstrumentSetup : Page, IPageBase, INavigating
    {
        /// <summary>
        /// Bound as DataContext; its Model and HasValidationErrors drive the validation and change
        /// checks in the back handlers.
        /// </summary>
        private ViewModelBasicInstrumentSetup _viewModel;

        /// <summary>
        /// Basic setup of the current settings set, captured at construction and handed to the view
        /// model.
        /// </summary>
        BasicSetup _basicInstrumentSetup = null;
        /// <summary>
        /// Temperature mode on entry; TemperatureModeIsChanging compares the live value against it.
        /// </summary>
        TemperatureModeEnum _currentTemperatureMode;

        /// <summary>
        /// Navigation hook. It passes the CancelNavigationEventArgs as the sender, so
        /// ButtonBackSettingsList_Click can set CancelNavigation when validation fails, a dialog is
        /// cancelled or the save fails.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        public PageBasicInstrumentSetup()
        {
            InitializeComponent();

            _basicInstrumentSetup = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup;

            // The view model gets the whole set model, its basic setup and the current customer
            // info.
            _viewModel = new ViewModelBasicInstrumentSetup(SettingEditor.CurrentEditedSetViewModel.Model, _basicInstrumentSetup, App.Current.CurrentCustomerInfo);

            // These sessions must later be closed by EndEdit on commit or CancelEdit on revert;
            // every handler that leaves the page calls one of the two.
            SettingEditor.CurrentEditedSetViewModel.Model.InstrumentInformation.BeginEdit();
            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.BeginEdit();

            // backup the place input settings
            if (!SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].HasBackUp())
                SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].CreateBackUp();
            // A backup is created only when none exists, so an existing snapshot is kept rather
            // than overwritten.
            if (!SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].HasBackUp())
                SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].CreateBackUp();

            // DataContext is assigned after the edit sessions and backups exist, so bindings only
            // touch a model already in edit mode.
            DataContext = _viewModel;

            // Read after BeginEdit, so this is the value before any edit on this page.
            _currentTemperatureMode = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.TemperatureMode;
        }

        /// <summary>
        /// Generic event which informed the Parent Window if the page must be closed.
        /// </summary>
        public event OnPageClosed On_PageClose;


        /// <summary>
        /// Allow to close the page and inform the Parent Window if the page must be closed or not.
        /// </summary>
        /// <param name="pageDialogResult"></param>
        public void ClosePage(bool pageDialogResult)
        {
            // Set before raising On_PageClose so the handler can read the result from the page it
            // receives.
            this.PageDialogResult = pageDialogResult;
            this.On_PageClose(this);
        }

        public bool PageDialogResult { get; set; }

        /// <summary>
        /// Returns to the settings overview. A commit here only ends the edits and marks the set
        /// changed; nothing is persisted. Invalid input shows a warning and keeps the page open.
        /// </summary>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.InstrumentSetup.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                // Stays true unless a dialog is cancelled or dismissed; only then does the page
                // remain.
                bool goBack = true;
                // Only the view-model model is checked here, not the set-level flags used by
                // ButtonBackSettingsList_Click.
                if (_viewModel.Model.InstrumentSetup.HasChanges || _viewModel.Model.InstrumentSetup.DetailHasChanges() || _viewModel.Model.HasChanges)
                {
                    // Trace: No discards the edits; Yes leads to the temperature prompt, which
                    // returns Yes at once when the mode is unchanged, so the edits are committed;
                    // if the mode changed, answering No there discards them instead.
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            goBack = false;
                            break;
                        case MessageBoxResult.No:
                            PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            switch (PromptTemperatureModeIsChanging())                            
                            {
                                case MessageBoxResult.None:
                                case MessageBoxResult.Cancel:
                                    goBack = false;
                                    break;
                                case MessageBoxResult.No:
                                    PageDialogResult = false;
                                    break;
                                case MessageBoxResult.Yes:
                                    PageDialogResult = true;
                                    break;
                            }
                            break;
                    }
                }
                else
                {
                    // With no changes the revert path runs, which still closes the edit sessions
                    // opened in the constructor.
                    PageDialogResult = false;
                }

                if (goBack)
                {
                    if (PageDialogResult)
                    {
                        SettingEditor.CurrentEditedSetViewModel.Model.InstrumentInformation.EndEdit();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.EndEdit();
                        // Every scoreboard of every place ends its edit as well; ToArray walks a
                        // copied array rather than the live collection.
                        foreach (Places place in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata.Keys)
                        {
                            foreach (ScoreboardMetadata board in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata[place].ToArray())
                            {
                                board.EndEdit();
                            }
                        }
                        // Marks the set dirty so a later save of the settings version sees these
                        // edits.
                        SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true;
                        // The snapshots are no longer needed once the edits are kept.
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].DeleteBackUp();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].DeleteBackUp();
                    }
                    else
                    {
                        SettingEditor.CurrentEditedSetViewModel.Model.InstrumentInformation.CancelEdit();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.CancelEdit();

                        // Restore must come before delete; deleting first would leave nothing to
                        // restore.
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].RestoreBackUp();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].RestoreBackUp();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].DeleteBackUp();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].DeleteBackUp();

                        // Scoreboard edits are cancelled alongside the setup so both sides revert
                        // together.
                        foreach (Places place in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata.Keys)
                        {
                            foreach (ScoreboardMetadata board in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata[place].ToArray())
                            {
                                board.CancelEdit();
                            }
                        }
                    }
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        /// <summary>
        /// Button Save and return to the Settings List page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            // Also reached from Navigating, where the sender is a CancelNavigationEventArgs and e
            // is null; from the button the sender is the clicked control.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.InstrumentSetup.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // Blocks the pending navigation so the user stays on the page to correct the
                // errors.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                bool goBack = true;
                // Changes made on this page only.
                bool changesModel = _viewModel.Model.InstrumentSetup.HasChanges || _viewModel.Model.InstrumentSetup.DetailHasChanges() || _viewModel.Model.HasChanges;
                // Also counts set-level changes and settings-version changes, because this path
                // persists the whole version and must prompt even when this page itself changed
                // nothing.
                if (changesModel || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            goBack = false;
                            // Cancelling the dialog during a navigation also cancels that
                            // navigation.
                            if (sender.GetType() == typeof(CancelNavigationEventArgs))
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                            break;
                        case MessageBoxResult.No:
                            PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            // Same temperature check as in ButtonBackOnce_Click: an unchanged mode
                            // counts as Yes.
                            switch (PromptTemperatureModeIsChanging())
                            {
                                case MessageBoxResult.None:
                                case MessageBoxResult.Cancel:
                                    goBack = false;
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
                            break;
                    }
                }
                else
                {
                    // No pending changes anywhere: the revert path closes the edit sessions and
                    // the page returns to the list.
                    PageDialogResult = false;
                }

                if (goBack)
                {
                    if (PageDialogResult)
                    {
                        SettingEditor.CurrentEditedSetViewModel.Model.InstrumentInformation.EndEdit();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.EndEdit();
                        // Set before SaveSettingsVersion so the save sees the set as changed.
                        SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true;
                        foreach (Places place in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata.Keys)
                        {
                            foreach (ScoreboardMetadata board in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata[place].ToArray())
                            {
                                board.EndEdit();
                            }
                        }
                        // Backups are dropped and the page leaves only when the save succeeds. On
                        // failure the edit sessions are already ended, the backups remain and the
                        // page stays; during a navigation that navigation is cancelled.
                        if (SettingEditor.SaveSettingsVersion())
                        {
                            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].DeleteBackUp();
                            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].DeleteBackUp();
                            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                        }
                        else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                        {
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;
                        }
                    }
                    else
                    {
                        // Discard path: revert the edit sessions, restore and drop the place
                        // backups, cancel the scoreboard edits, then return to the settings list
                        // without saving.
                        SettingEditor.CurrentEditedSetViewModel.Model.InstrumentInformation.CancelEdit();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.CancelEdit();

                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].RestoreBackUp();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].RestoreBackUp();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].DeleteBackUp();
                        SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].DeleteBackUp();

                        foreach (Places place in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata.Keys)
                        {
                            foreach (ScoreboardMetadata board in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata[place].ToArray())
                            {
                                board.CancelEdit();
                            }
                        }
                        // Navigation goes to the settings list here, unlike the overview target of
                        // the other handlers.
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    }
                }
            }
        }

        /// <summary>
        /// Button Save and return to the Settings Page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSaveThis_Click(object sender, RoutedEventArgs e)
        {
            // No validation check and no save confirmation: only the temperature prompt runs.
            // Unchanged mode returns Yes and commits; Cancel or None leaves the page open with the
            // edits still pending; No reverts everything.
            switch (PromptTemperatureModeIsChanging())
            {
                case MessageBoxResult.None:
                case MessageBoxResult.Cancel:
                    break;
                case MessageBoxResult.No:
                    // Same full revert as the undo button, then back to the overview.
                    PageDialogResult = false;
                    SettingEditor.CurrentEditedSetViewModel.Model.InstrumentInformation.CancelEdit();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.CancelEdit();

                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].DeleteBackUp();

                    foreach (Places place in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata.Keys)
                    {
                        foreach (ScoreboardMetadata board in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata[place].ToArray())
                        {
                            board.CancelEdit();
                        }
                    }
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                    break;
                case MessageBoxResult.Yes:
                    // Commit: mark the set changed, drop the snapshots, end all edit sessions and
                    // scoreboard edits; nothing is persisted here.
                    PageDialogResult = true;
                    SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true;
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.Model.InstrumentInformation.EndEdit();
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.EndEdit();
                    foreach (Places place in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata.Keys)
                    {
                        foreach (ScoreboardMetadata board in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata[place].ToArray())
                        {
                            board.EndEdit();
                        }
                    }
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                    break;
            }
        }

        /// <summary>
        /// Unconditional revert with no prompt: cancels all edit sessions, restores both place
        /// snapshots before deleting them and cancels every scoreboard edit, then returns to the
        /// overview.
        /// </summary>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            PageDialogResult = false;
            SettingEditor.CurrentEditedSetViewModel.Model.InstrumentInformation.CancelEdit();
            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.CancelEdit();

            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].DeleteBackUp();
            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].DeleteBackUp();

            foreach (Places place in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata.Keys)
            {
                foreach (ScoreboardMetadata board in SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardMetadata[place].ToArray())
                {
                    board.CancelEdit();
                }
            }
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Indicates whether the TemperatureMode is changing with this BasicSetup
        /// </summary>
        /// <returns></returns>
        private bool TemperatureModeIsChanging()
        {
            // Read from the model on each call, so it reflects whatever the page has edited so
            // far.
            TemperatureModeEnum newTemperatureMode = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.TemperatureMode;
            // Example: entry mode A and current mode A gives false; current mode B gives true and
            // triggers the prompt.
            return _currentTemperatureMode != newTemperatureMode; 
        }

        /// <summary>
        /// Method that prompts in case the TemperatureMode changes.
        /// </summary>
        /// <returns></returns>
        private MessageBoxResult PromptTemperatureModeIsChanging()
        {
            // Shows a Yes/No/Cancel confirmation only when the mode differs; its result goes
            // through LightBoxUtils.GetMessageBoxResult so callers can switch on a
            // MessageBoxResult. An unchanged mode returns Yes, which callers treat as approval to
            // commit.
            if (TemperatureModeIsChanging())
                return LightBoxUtils.GetMessageBoxResult(WindowGeneralConfirmation.Show(Properties.Resources.TemperatureModeChange, Properties.Resources.Pendingchanges, System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question, null));
            else
                return MessageBoxResult.Yes;
        }
    }
}
