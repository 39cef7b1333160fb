/*
 * Edits the slag oxygen configuration of the application currently open in the settings editor,
 * through a view model built from the shared SettingEditor state. On construction it takes a
 * snapshot of the local and remote display settings if none exists yet. Every exit then either
 * commits the configuration into the selected place's parameter dictionary and deletes those
 * snapshots, or cancels the edit, restores the snapshots, deletes them and merges the restored
 * display settings back into the evaluation links. The back-once, save and undo exits go to the
 * settings overview. The back-to-list exit, also run when navigation away is attempted, saves the
 * whole settings version on commit and goes to the settings list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.View.UserControls;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for PageSlagOxygenConfiguration.xaml
    /// </summary>
    [CLSCompliant(false)]
    public partial class PageSlagOxygenConfiguration : Page, IPageBase, INavigating
    {
        /// <summary>
        /// Also serves as the DataContext, so Validation_Error writes HasValidationErrors into this
        /// same object, which the exit handlers then read.
        /// </summary>
        private ViewModelSlagOxygenConfiguration _viewModel;
        
        /// <summary>
        /// Passes the navigation args as the sender and null as the routed args, so
        /// ButtonBackSettingsList_Click can set CancelNavigation when validation fails, the prompt
        /// is dismissed or saving fails.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        /// <summary>
        /// Count of binding validation errors currently shown. Example: two errors added and one
        /// removed leaves 1, so HasValidationErrors stays true until the last one is removed.
        /// </summary>
        private int _numberOfValidationErrors = 0;        

        public PageSlagOxygenConfiguration()
        {
            // Built before InitializeComponent from the settings set model and the current
            // application configuration; the as-cast yields null if that configuration is not a
            // SlagOxygenConfiguration.
            _viewModel = new ViewModelSlagOxygenConfiguration(SettingEditor.CurrentEditedSetViewModel.Model, SettingEditor.CurrentEditedApplicationConfiguration as SlagOxygenConfiguration);
            InitializeComponent();

            // Assigned after InitializeComponent, so the bindings resolve against the view model.
            DataContext = _viewModel;

            //In diesem Block wird die GUI-Kopie für Anzeige und Einheit erstellt wenn noch nicht vorhanden.
            if (!SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.HasBackUp())
                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.CreateBackUp();
            // Because of the HasBackUp checks, an existing snapshot is kept rather than replaced
            // with values that may already be edited, and a later RestoreBackUp returns to that
            // snapshot.
            if (!SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.HasBackUp())
                SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.CreateBackUp();
        }
        
        /// <summary>
        /// Prompts only when this page's model or configuration has changes; changes elsewhere in
        /// the settings set do not trigger a prompt here, and nothing is persisted to storage.
        /// </summary>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            // Both the counted binding errors and the configuration's own IsValid check must pass;
            // otherwise a warning is shown and the page stays open.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            
            // Stays true unless the prompt is dismissed. Without changes no prompt is shown, and
            // PageDialogResult false sends the exit through the discard branch.
            bool userHasAnswered = true;

            //Ab Seite mit Parametern speichern oder abbrechen abfragen
            if (_viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    // None and Cancel both mean the dialog was dismissed, so nothing is committed,
                    // restored or navigated.
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        userHasAnswered = false;
                        break;
                    case MessageBoxResult.No:
                        PageDialogResult = false;
                        break;
                    case MessageBoxResult.Yes:
                        PageDialogResult = true;
                        break;
                    default: break;
                }
            }
            else
                PageDialogResult = false;

            if (userHasAnswered)
            {
                // Looked up for the view model of the current set's SelectedPlace and handed by
                // ref to EndEdit or CancelEdit.
                SerializableDictionary<int, UsedParameter> currentParameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
                if (PageDialogResult)  //Benutzer will speichern
                {
                    //EndEdit für die aktuelle Seite ausführen
                    _viewModel.Model.Configuration.EndEdit(ref currentParameters);

                    // Deleting the snapshots after a commit means the next visit snapshots the
                    // committed state.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();
                }
                else
                {
                    // Read before cancelling because both merges below need the application type.
                    int applicationTypeId = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;

                    //Benutzer will nicht speichern
                    //Änderungen der Anzeigeeinstellungen und der Remote Anzeige auf der Seite Evaluationparameters-Configuration verwerfen
                    //Display   
                    _viewModel.Model.Configuration.CancelEdit(ref currentParameters);

                    // RestoreBackUp must come before DeleteBackUp, since deleting first would
                    // leave nothing to restore.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();

                    // The merge result replaces the selected place's evaluation links, so the
                    // links match the reverted display settings.
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], applicationTypeId);

                    //Remote anzeige
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();

                    // The remote display settings are merged into the scoreboard evaluation links
                    // of the selected place; unlike the local merge, no return value is stored.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_viewModel.SelectedPlace], applicationTypeId);                    
                }
                
                // Reached only after an answer or when nothing changed; both save and discard end
                // on the overview.
                NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
            }
        }
        
        /// <summary>
        /// Prüft Parameter ob leer bzw. korrekt ausgefüllt sind. Anzeigeeinstellungen dürfen leer sein.  
        /// </summary>        
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            // Same validation gate as ButtonBackOnce_Click; when called from Navigating, the
            // pending navigation is also cancelled so the page stays.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();

                // The exact-type comparison means only a CancelNavigationEventArgs instance
                // itself, not a subclass, has its navigation cancelled.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;

                return;
            }

            bool userHasAnswered = true;

            //Ab Seite mit Parametern speichern oder abbrechen abfragen
            bool HasChanged = _viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges;

            // Also prompts for unsaved changes to the whole settings set and its settings version,
            // because this exit persists the set.
            if (HasChanged || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        userHasAnswered = false;

                        // Dismissing the prompt during a navigation cancels that navigation as
                        // well.
                        if (sender.GetType() == typeof(CancelNavigationEventArgs))
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;

                        break;
                    case MessageBoxResult.No:
                        PageDialogResult = false;
                        break;
                    case MessageBoxResult.Yes:
                        PageDialogResult = true;
                        break;
                    default: break;
                }
            }
            else
                PageDialogResult = false;

            if (userHasAnswered)
            {
                SerializableDictionary<int, UsedParameter> currentParameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
                // A commit applies the configuration to the selected place's parameters, then
                // persists the entire settings version. The list opens only if SaveSettingsVersion
                // returns true; otherwise the page stays and any pending navigation is cancelled.
                if (PageDialogResult)  //Benutzer will speichern
                {
                    //EndEdit für die aktuelle Seite ausführen
                    _viewModel.Model.Configuration.EndEdit(ref currentParameters);

                    //Hier wird der SettingsVersion gespeichert und nach der Speicherung
                    //wir die Einstellungsliste geladen.
                    if (SettingEditor.SaveSettingsVersion())
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                        (sender as CancelNavigationEventArgs).CancelNavigation = true;
                }
                else
                {
                    // The discard path matches ButtonBackOnce_Click, except that it ends on the
                    // settings list.
                    int applicationTypeId = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
                    
                    //Benutzer will nicht speichern
                    //Änderungen der Anzeigeeinstellungen und der Remote Anzeige auf der Seite Evaluationparameters-Configuration verwerfen
                    //Display   
                    _viewModel.Model.Configuration.CancelEdit(ref currentParameters);

                    // Restore before delete, as on the other exits.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();

                    // Keeps the selected place's evaluation links consistent with the restored
                    // display settings.
                    SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], applicationTypeId);
                    
                    //Remote anzeige
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();

                    // The remote merge uses the view model's SelectedPlace, as the local merge
                    // does.
                    SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[_viewModel.SelectedPlace], applicationTypeId);
                    
                    // Navigates without saving the settings version, so only the edits on this
                    // page are reverted.
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                }
                                
            }
        }
        
        /// <summary>
        /// Commits without any prompt, returns to the overview, and leaves saving the settings
        /// version to a later step.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // The same validation gate applies before a commit.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Configuration.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            //EndEdit für die aktuelle Seite ausführen
            SerializableDictionary<int, UsedParameter> currentParameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];

            // EndEdit runs before the snapshots are deleted, so a failing EndEdit leaves them in
            // place for a later restore.
            _viewModel.Model.Configuration.EndEdit(ref currentParameters);
            
            // With the snapshots gone, the next visit snapshots the state just committed.
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();

            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Reverts without validation or prompt, since discarding invalid input needs no check.
        /// </summary>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            //Änderungen auf der aktuellen Seite rückgängig machen und in die vorherige Seite wechseln
            SerializableDictionary<int, UsedParameter> currentParameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];
            int applicationTypeId = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ApplicationTypeId;
            // The application's own Place is used for the remote merge, while the local display
            // merge uses the view model's SelectedPlace.
            Places PlaceClosedScoreboard = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.Place;
            
            // CancelEdit gets the same by-ref parameter dictionary as the other exits.
            _viewModel.Model.Configuration.CancelEdit(ref currentParameters);

            // Restore before delete, so the display returns to the snapshot taken when the page
            // first opened.
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.DeleteBackUp();

            // Rebuilds the evaluation links from the restored display settings.
            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace] = SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppDisplay.MergeDisplaySettingsIntoEvaluationLinks(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.EvalutionLinks[_viewModel.SelectedPlace], applicationTypeId);

            //Remote anzeige
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.RestoreBackUp();
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.DeleteBackUp();

            // Merges the restored remote display settings into the scoreboard links of the
            // application's place.
            SettingEditor.CurrentEditedSetViewModel.CurrentEditedApplication.ModelAppRemoteDisplay.Merge(SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.ScoreboardEvaluationLinks[PlaceClosedScoreboard], applicationTypeId);
            
            // Undo always ends on the settings overview.
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        #region IPageBase Member

        /// <summary>
        /// Raised by ClosePage with this page as the argument.
        /// </summary>
        public event OnPageClosed On_PageClose;

        /// <summary>
        /// Read by the exit handlers: true takes the commit branch, false the discard branch.
        /// </summary>
        public bool PageDialogResult { get; set; }

        public void ClosePage(bool pageDialogResult)
        {
            // Set before the event is raised, so handlers can read the result from the page.
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }

        #endregion
        
        /// <summary>
        /// Handles each binding validation change and keeps HasValidationErrors true while at least
        /// one error is present.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            // Any action other than Added counts as a removal.
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            ((ViewModelSlagOxygenConfiguration)DataContext).HasValidationErrors = _numberOfValidationErrors > 0;
        }
    }
}
