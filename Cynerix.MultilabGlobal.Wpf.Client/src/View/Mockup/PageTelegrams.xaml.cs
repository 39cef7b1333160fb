/*
 * Lists and edits the communication settings of the shared edited set through a ViewModelTelegram.
 * It implements INavigating, so a navigation request from outside runs the same save check as the
 * back-to-settings-list button. PageDialogResult holds the user's save decision; the back handlers
 * set it and SaveChangesLogic uses it to end or cancel the edits. Each back handler checks
 * validation, asks for confirmation when there are changes, calls SaveChangesLogic, and then
 * navigates.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using CustomEventArgs;
    using static Classes.SettingEditor;
    using ViewModel;
    using View.Base;
    using View.Interface;
    using Assets.Helpers;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for PageTelegrams.xaml
    /// </summary>
    public partial class PageTelegrams : Page, INavigating
    {
        /// <summary>
        /// Stays null, and DataContext is left unset, when App.Current is null; every handler below
        /// dereferences it.
        /// </summary>
        private ViewModelTelegram _viewModel = null;

        public PageTelegrams()
        {
            this.InitializeComponent();

            if (App.Current != null)
            {
                _viewModel = new ViewModelTelegram(CurrentEditedSetViewModel.Model.SettingsDetails, CurrentEditedSetViewModel);
                this.DataContext = _viewModel;
            }
        }


        /// <summary>
        /// Event Interface for View (Page)
        /// </summary>
        public event OnPageClosed On_PageClose;
        
        /// <summary>
        /// Set by the back handlers from the save dialog, and by ClosePage. True means the edits
        /// are kept, false means they are cancelled.
        /// </summary>
        public bool PageDialogResult { get; set; }

        /// <summary>
        /// Basic Page close method (with result)
        /// </summary>
        /// <param name="pageDialogResult"></param>
        public void ClosePage(bool pageDialogResult)
        {
            this.PageDialogResult = pageDialogResult;
            // The result is stored before the event is raised, so subscribers that receive this
            // page see the final value.
            On_PageClose(this);
        }

        /// <summary>
        /// Interface for navigation
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            // The navigation args are passed as the sender and e is null; the sender type checks
            // in ButtonBackSettingsList_Click use this to set CancelNavigation.
            ButtonBackSettingsList_Click(e, null);
        }

        /// <summary>
        /// Save changes
        /// </summary>
        /// <param name="userReply"></param>
        private void SaveChangesLogic(bool userReply)
        {
            if (userReply)
            {
                // OwnerModel is accessed through dynamic, so HasChanges is resolved at run time; a
                // model without a settable HasChanges would throw a RuntimeBinderException.
                this._viewModel.EndEdit();
                ((dynamic)this._viewModel.OwnerModel).HasChanges = true;
            }
            else
            {
                this._viewModel.CancelEdit();

                // After CancelEdit, the default view of the owner's CommunicationSettings is
                // grouped by "Usable" again. The count check stops repeated cancels from adding
                // duplicate groupings.
                var collectionView = (ICollectionView)CollectionViewSource.GetDefaultView(((dynamic)this._viewModel.OwnerModel).SettingsDetails.CommunicationSettings);

                if (collectionView.GroupDescriptions.Count == 0)
                    collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Usable"));
            }
        }

        private void RowDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as DataGridRow).IsSelected = true;
            // The row is selected on every click, so it is already selected when the second click
            // of a double click runs EditCommand, and only if CanExecute allows it.
            if (e.ClickCount > 1)
            {
                if (_viewModel.EditCommand.CanExecute(null))
                    _viewModel.EditCommand.Execute(null);
            }
        }

        #region Button Handling

        /// <summary>
        /// Click on back button. Asks for saving the changes and navigates back to the settings list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                
                if ((sender != null) && ( sender.GetType() == typeof(CancelNavigationEventArgs)))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                var canNavigate = true;
                // The dialog appears if any of three flags is set: the telegram settings details,
                // the edited set view model, or its settings version.
                var hasSettingChanges = this._viewModel.Model.SettingsDetails.HasChanges;

                if (hasSettingChanges || CurrentEditedSetViewModel.ModelHasChanges || CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            canNavigate = false;
                            if (sender.GetType() == typeof(CancelNavigationEventArgs))
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                            break;
                        // No is handled explicitly here, and with no changes PageDialogResult is
                        // forced to false, so SaveChangesLogic always gets a fresh value instead
                        // of one from an earlier call.
                        case MessageBoxResult.No:
                            PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            PageDialogResult = true;
                            break;
                    }
                else
                    PageDialogResult = false;

                if (canNavigate)
                {
                    SaveChangesLogic(PageDialogResult);
                    if (PageDialogResult)
                    {
                        // SaveChangesLogic(true) has already ended the edits, so a failed
                        // SaveSettingsVersion keeps the page open with the edits committed, and
                        // cancels a pending outside navigation.
                        if (SaveSettingsVersion())
                            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                        else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;
                    }
                    else
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                }
            }
        }

        /// <summary>
        /// Only SettingsDetails.HasChanges triggers the dialog here, and the sender is never
        /// checked, because only the page's own button calls this private handler.
        /// </summary>
        private void ButtonBackSettingsOverview_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                bool canNavigate = true;

                if (this._viewModel.Model.SettingsDetails.HasChanges)
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            canNavigate = false;
                            break;
                        case MessageBoxResult.No:
                            PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            PageDialogResult = true;
                            break;
                    }
                else
                    PageDialogResult = false;

                if (canNavigate)
                {
                    SaveChangesLogic(PageDialogResult);
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        /// <summary>
        /// Discarding Changes without confirmation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            // Discards the edits without confirmation or a validation check and opens the
            // overview.
            SaveChangesLogic(false);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml")); 
        }

        /// <summary>
        /// Saving Changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Errors stop the save and keep the page open; otherwise the edits are ended and the
            // overview is opened, without calling SaveSettingsVersion.
            if (this._viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            SaveChangesLogic(true);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Clearing the selection keeps items in this list from staying selected. Setting -1 raises
        /// SelectionChanged once more, but at that point the index is already -1.
        /// </summary>
        private void ListBoxTelegrams_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender as ListBox).SelectedIndex = -1;
        }
        #endregion
    }
}
