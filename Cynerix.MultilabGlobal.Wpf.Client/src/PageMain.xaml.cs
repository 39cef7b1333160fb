/*
 * Code-behind for the home page, which shows one of two measurement places and is bound to a
 * ViewModelMain taken from the application's Properties store. On each Loaded it subscribes to the
 * measurement callback handlers for both places, and on Unloaded it removes the same
 * subscriptions, so handlers do not pile up across navigations. The first load binds both
 * measurement controls to their places; later loads only refresh the control of the current place.
 * Tab activation, measurement status events and place configuration changes all go through
 * SwitchToPlace, which keeps CurrentPlace, the tabs, control visibility and the troubleshooting
 * tab index in step.
 */
using Place = Cynerix.MultilabGlobal.Service.General.Place;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.View.UserControls;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class PageMain
    {
        #region View controls

        private ViewModelMain _viewModelMain;
        /// <summary>
        /// Separates the first Loaded, which binds both measurement controls with initialize set,
        /// from later Loaded events, which only refresh the visible control.
        /// </summary>
        private bool _isInitialized = false;
        #endregion

        public PageMain()
        {
            InitializeComponent();

            // The view model comes from the application Properties store, so this page and other
            // code can work on that same object. The cast requires the entry to be a
            // ViewModelMain.
            _viewModelMain = (ViewModelMain)App.Current.Properties["ViewModelMain"];

            // set the datacontext of the page
            DataContext = _viewModelMain;

            if (App.Current != null)
            {
                App.Current.ViewTitle = Assets.Enums.ViewTitle.Home;
            }

            // WPF can raise Loaded and Unloaded more than once for one page instance, so
            // subscriptions are made and removed in these handlers rather than in the constructor.
            Loaded += PageMain_Loaded;
            Unloaded += PageMain_Unloaded;
        }

        ~PageMain()
        {
        }

        #region Event handlers

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // ShowDialog blocks until the hardware check window closes, and Owner keeps the dialog
            // tied to the main window.
            var windowHardwareCheck = new WindowHardwareCheck();

            windowHardwareCheck.Owner = App.Current.MainWindow;
            windowHardwareCheck.ShowDialog();

        }
        #endregion

        #region Methodes

        private void PageMain_Unloaded(object sender, RoutedEventArgs e)
        {
            UnInitializeEventHandlers();
        }

        private void PageMain_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize event handlers
            InitializeEventHandlers();

            // Set chart color after page load
            _viewModelMain.ViewModelMeasurementPlace1.ViewModelChart.ModelChart.RefreshChartColors();
            _viewModelMain.ViewModelMeasurementPlace2.ViewModelChart.ModelChart.RefreshChartColors();

            // On the first load, both controls get SetPlace with initialize true, then
            // SwitchToPlace shows the current place. The call after this block always reapplies
            // the place 2 tab visibility from the cached station mode.
            if (_isInitialized == false)
            {
                UserControlMeasurementPlace1.SetPlace(Place.Places.Place1, true);
                UserControlMeasurementPlace2.SetPlace(Place.Places.Place2, true);

                SwitchToPlace(((ViewModelMain)DataContext).CurrentPlace);

                _isInitialized = true;
            }
            else
            {
                // If CurrentPlace is Undefined, neither control is refreshed.
                switch (((ViewModelMain) DataContext).CurrentPlace)
                {
                    case Place.Places.Place1:
                        UserControlMeasurementPlace1.Refresh();
                        break;
                    case Place.Places.Place2:
                        UserControlMeasurementPlace2.Refresh();
                        break;
                }
            }

            // Set visibility of the place 2 tab depending on the station mode
            PageMain_StationModeChangedEventHandler(ServiceCache.CurrentDisplaySetting.StationMode);
        }

        private void PageMain_MeasurementStatusEventHandler(Place.Places place, MeasurementState measurementState, DateTime measurementTime)
        {
            // load setting auto select correct auto place
            var autoSwitch = ServiceCache.UserSettings.Model.StationAutoSwich;

            // Switches only when the event reports NoMeasurement and the user setting allows it.
            // For example, Place2 reporting NoMeasurement with auto switch on brings place 2 to
            // the front.
            if (measurementState == MeasurementState.NoMeasurement & autoSwitch)
                SwitchToPlace(place);
        }

        private void PageMain_StationModeChangedEventHandler(InstrumentMode stationMode)
        {
            // Show the place 2 tab only in stand-alone mode
            TabPlace2.Visibility = stationMode == InstrumentMode.DualStationMode ? Visibility.Visible : Visibility.Hidden;
        }

        // Connects Event handler 
        private void InitializeEventHandlers()
        {
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Place.Places.Place1, true).MeasurementStatusEventHandler += new MlgClientMultiLabGlobal.MeasurementStatus(PageMain_MeasurementStatusEventHandler);
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Place.Places.Place2, true).MeasurementStatusEventHandler += new MlgClientMultiLabGlobal.MeasurementStatus(PageMain_MeasurementStatusEventHandler);
            // Station mode changes are subscribed only on the Place1 handler, while status and
            // configuration events come from both places.
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Place.Places.Place1, true).StationModeChangedEventHandler += PageMain_StationModeChangedEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Place.Places.Place1, true).PlaceConfigChangedEventHandler += PageMain_PlaceConfigChangedEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Place.Places.Place2, true).PlaceConfigChangedEventHandler += PageMain_PlaceConfigChangedEventHandler;
        }

        /// <summary>
        /// Raised for either place. It reloads the parameter cache on every call and returns to
        /// place 1 only when the current settings report SingleStationMode.
        /// </summary>
        void PageMain_PlaceConfigChangedEventHandler(Place.PlaceInformation information)
        {
            // Refresh local parameter cache
            App.Current.ModelParameters.RefreshParameters();

            // Switch to correct place in AutoServiceMode
            if (App.Current.CurrentSettingsDetails.BasicInstrumentSetup.StationMode == InstrumentMode.SingleStationMode)
            {
                SwitchToPlace(Place.Places.Place1);
            }
        }

        // Disconnects Event handler
        public void UnInitializeEventHandlers()
        {
            // Removal with a method group works because delegates with the same target and method
            // compare equal, including those created with new above. These lines must stay paired
            // with InitializeEventHandlers.
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Place.Places.Place1, true).MeasurementStatusEventHandler -= PageMain_MeasurementStatusEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Place.Places.Place2, true).MeasurementStatusEventHandler -= PageMain_MeasurementStatusEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Place.Places.Place1, true).StationModeChangedEventHandler -= PageMain_StationModeChangedEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Place.Places.Place1, true).PlaceConfigChangedEventHandler -= PageMain_PlaceConfigChangedEventHandler;
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Place.Places.Place2, true).PlaceConfigChangedEventHandler -= PageMain_PlaceConfigChangedEventHandler;
        }

        private void SwitchToPlace(Place.Places place, bool initialize = false)
        {
            // CurrentPlace is set before the switch, so an Undefined place is still stored even
            // though no tab or control changes.
            _viewModelMain.CurrentPlace = place;
            switch (place)
            {
                case Place.Places.Place1:
                    TabPlace1.IsActive = true;
                    TabPlace2.IsActive = false;
                    UserControlMeasurementPlace1.Visibility = Visibility.Visible;
                    UserControlMeasurementPlace2.Visibility = Visibility.Hidden;
                    UserControlMeasurementPlace1.SetPlace(Place.Places.Place1, initialize);
                    ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.SelectedTabIndex = 0;
                    break;
                case Place.Places.Place2:
                    TabPlace1.IsActive = false;
                    TabPlace2.IsActive = true;
                    UserControlMeasurementPlace1.Visibility = Visibility.Hidden;
                    UserControlMeasurementPlace2.Visibility = Visibility.Visible;
                    UserControlMeasurementPlace2.SetPlace(Place.Places.Place2, initialize);
                    ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.SelectedTabIndex = 1;
                    break;
                case Place.Places.Undefined:
                    break;
            }
        }

        private void Main_Loaded(object sender, RoutedEventArgs e)
        {
            // Repeats the title assignment from the constructor, so the title is reset to Home
            // each time this handler runs, not only at construction.
            if (App.Current != null)
            {
                App.Current.ViewTitle = Assets.Enums.ViewTitle.Home;
            }
        }

        private void TabPlace1_Activated(object sender, RoutedEventArgs e)
        {
            // After the switch, each tab's activation handler also sets a visual state name for
            // the place button on the view model.
            SwitchToPlace(Place.Places.Place1);

            ((ViewModelMain)DataContext).VisualStateNamePlaceButton = "SelectedLance";
        }

        private void TabPlace2_Activated(object sender, RoutedEventArgs e)
        {
            SwitchToPlace(Place.Places.Place2);

            ((ViewModelMain)DataContext).VisualStateNamePlaceButton = "NotSelectedNoLance";
        }

        /// <summary>
        /// Setting DataContext to null and then back to the same view model forces every binding on
        /// the page to be evaluated again. Each assignment is attempted on its own, so a failure in
        /// the first still lets the second run.
        /// </summary>
        internal void RefreshDataContext()
        {
            // Set data context to null to reset bindings
            try { DataContext = null; }
            catch (Exception) { }

            try { DataContext = _viewModelMain; }
            catch (Exception) { }
        }
        #endregion
    }
}
