/*
 * Shows and edits the settings set held in SettingEditor.CurrentEditedSetViewModel, with
 * communication settings grouped by their Usable value. On load, the page copies each place's
 * location id and input source into the view model, then closes the loading overlay. Leaving
 * through the back button or through Navigating runs the same checks in order: validation errors,
 * then unsaved changes with a save prompt, then saving through SettingEditor. The page then either
 * moves to the settings list or stays and cancels the pending navigation.
 */
using Place = Cynerix.MultilabGlobal.Service.General.Place;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using System.Threading;
using System.Windows.Navigation;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Contains: 
    /// 
    /// Basic Parameters Viewbox
    /// 
    /// Advanced Parameters Viewbox
    /// 
    /// Applications Viewbox
    /// 
    /// </summary>
    public partial class PageSettingsOverview: Page, IPageBase, INavigating
    {
        //To return back to this instance of the list, even if set viewmodel is new.
        public static string PageToReturn { private get; set; }

        /// <summary>
        /// Sets the default target for GoBack. The public setter lets other code point it at
        /// another page.
        /// </summary>
        static PageSettingsOverview()
        {
            PageToReturn = "pack://application:,,,/View/Mockup/PageSettingsList.xaml";
        }

        public PageSettingsOverview()
        {
            InitializeComponent();

           
            // The page does not build its own view model. It shares the one SettingEditor holds,
            // so edits made here go into that same object.
            _viewModelSettingsOverview = SettingEditor.CurrentEditedSetViewModel;
            this.DataContext = _viewModelSettingsOverview;

            #region Group Communication Settings

            // The default view is shared by every binding to this collection. The count check
            // stops each new page from adding another Usable grouping.
            var cvm = CollectionViewSource.GetDefaultView(_viewModelSettingsOverview.Model.SettingsDetails.CommunicationSettings);
            if (cvm.GroupDescriptions.Count == 0)
                cvm.GroupDescriptions.Add(new PropertyGroupDescription("Usable"));

            #endregion
        }


        private void SettingsOverview_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModelSettingsOverview.ShowTitle();
            _viewModelSettingsOverview.NavService = NavigationService;

            try
            {
                var Input = _viewModelSettingsOverview.Model.SettingsDetails.BasicInstrumentSetup;
                // A PanId of 3 gives "3A" here and "3B" for place 2. A negative PanId gives an
                // empty string.
                _viewModelSettingsOverview.Place1LocationId = Input.PlaceInputSettings[Place.Places.Place1].DataSource.PanId < 0 ? "" : (Input.PlaceInputSettings[Place.Places.Place1].DataSource.PanId).ToString() + "A";
                _viewModelSettingsOverview.Place1InputSource = Input.PlaceInputSettings[Place.Places.Place1].DataSource.PlaceInputPreset.InputSourceString;

                // Place 2 values are only filled in dual station mode. In any other mode they are
                // cleared to null.
                if (Input.StationMode == InstrumentMode.DualStationMode)
                {
                    _viewModelSettingsOverview.Place2LocationId = Input.PlaceInputSettings[Place.Places.Place2].DataSource.PanId < 0 ? "" : (Input.PlaceInputSettings[Place.Places.Place2].DataSource.PanId).ToString() + "B";
                    _viewModelSettingsOverview.Place2InputSource = Input.PlaceInputSettings[Place.Places.Place2].DataSource.PlaceInputPreset.InputSourceString;
                }
                else
                {
                    _viewModelSettingsOverview.Place2LocationId = null;
                    _viewModelSettingsOverview.Place2InputSource = null;
                }
            }
            catch
            {
                // Any failure while reading the setup, such as a missing place key or a null part,
                // clears all four values.
                _viewModelSettingsOverview.Place1LocationId = null;
                _viewModelSettingsOverview.Place2LocationId = null;
                _viewModelSettingsOverview.Place1InputSource = null;
                _viewModelSettingsOverview.Place2InputSource = null;
            }
            // Post queues the hide on the current context, so it runs after this Loaded handler
            // finishes rather than during it.
            SynchronizationContext.Current.Post(_ => LightBoxUtils.HideLoading(), null);
        }

        public ViewModelSettingsOverview _viewModelSettingsOverview;
        
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            // When called from Navigating, sender is the CancelNavigationEventArgs. Setting
            // CancelNavigation keeps the user on this page.
            if (_viewModelSettingsOverview.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                if (sender != null && sender.GetType() == typeof (CancelNavigationEventArgs))
                    ((CancelNavigationEventArgs) sender).CancelNavigation = true;
                return;
            }

            // PageDialogResult decides what follows: true saves before leaving, false leaves
            // without saving.
            bool navigate = true;
            if (SettingEditor.CurrentEditedSetViewModel.ModelHasChanges ||
                SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
            {
                // For example, Yes sets PageDialogResult to true and the set is saved. No sets it
                // to false and the page leaves unsaved. Cancel or None keeps the page open.
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        navigate = false;
                        if (sender.GetType() == typeof (CancelNavigationEventArgs))
                            ((CancelNavigationEventArgs) sender).CancelNavigation = true;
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

            if (!navigate) return;

            // If saving fails, the page stays open and any pending navigation is cancelled.
            if (PageDialogResult)
            {
                if (SettingEditor.SaveSettingsVersion())
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                else if (sender != null && sender.GetType() == typeof (CancelNavigationEventArgs))
                    ((CancelNavigationEventArgs) sender).CancelNavigation = true;
            }
            else
                NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
        }
        
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            GoBack();
        }

        /// <summary>
        /// Uses PageToReturn, which may differ from the fixed list address the back button
        /// navigates to.
        /// </summary>
        public void GoBack()
        {
            NavigationService.Navigate(new Uri(PageToReturn));
        }

        public event OnPageClosed On_PageClose;
        /// <summary>
        /// Only records the result; it does not navigate.
        /// </summary>
        public void ClosePage(bool pageDialogResult)
        {
            PageDialogResult = pageDialogResult;
        }

        public bool PageDialogResult { get; set; }
        public object OwnerModel
        {
            get { return _viewModelSettingsOverview.OwnerModel; }
        }

        /// <summary>
        /// Sends the navigation through the back-button logic, passing e as sender and null as the
        /// routed args, so those checks can cancel the navigation.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        private void TempParameterListLink_Click(object sender, RoutedEventArgs e)
        {
            // PageParameterList gets the same view model, so its edits apply to this set.
            NavigationService.Navigate(new PageParameterList(_viewModelSettingsOverview));
        }

        public void SetBackBreadcrumbText(string text)
        {
            BreadcrumbBack.Content = text;
        }
    }
}
