/*
 * Runs the main measurement page, which shows one of two measurement-place controls at a time and
 * offers navigation to history, troubleshooting and an about box. On first load both place
 * controls are set up and Place1 is shown. After that, button clicks or measurement-status events
 * change places through SwitchToPlace, which also keeps the troubleshooting view model's selected
 * tab in step with the shown place. Status callbacks from both places are subscribed on every
 * Loaded and removed on every Unloaded, so the page reacts to them only while it is in the visual
 * tree.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.View.Pages
{
    using Place = Cynerix.MultilabGlobal.Service.General.Place;
    using Enums = Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Service.General;
    using Cynerix.MultilabGlobal.Service.General.Argument;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.iM2.Logging;
    using Cynerix.MultilabGlobal.Wpf.Client.Service;
    using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
    using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
    using System;
    using System.Configuration;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;

    public partial class PageMain : Page
    {
        // Status flag đ?ng page
        private bool _isInitialized = false;

        /// <summary>
        /// Place setup and event subscriptions are left to Loaded rather than done here. The
        /// constructor only builds the controls, sets the view model and hooks the Loaded and
        /// Unloaded handlers.
        /// </summary>
        public PageMain()
        {
            this.InitializeComponent();
            DataContext = new ViewModelMain();

            this.Loaded += (this.PageMain_Loaded);
            this.Unloaded += (this.PageMain_Unloaded);
        }

        /// <summary>
        /// Loaded can fire more than once for the same instance, so subscriptions are re-added each
        /// time. The place setup runs only once, guarded by _isInitialized, so a later load keeps
        /// the place that is currently shown.
        /// </summary>
        private void PageMain_Loaded(object sender, RoutedEventArgs e)
        {
            App.Current.MainWindow.Title = "Actual measurement";

            InitializeEventHandlers();

            if (!this._isInitialized)
            {
                // Both controls are set up with true here. The following SwitchToPlace call uses
                // its default of false, so Place1 is not set up a second time.
                this.UserControlMeasurementPlace1.SetPlace(Place.Places.Place1, true);
                this.UserControlMeasurementPlace2.SetPlace(Place.Places.Place2, true);

                this.SwitchToPlace(Place.Places.Place1);
                this._isInitialized = true;
            }
        }

        /// <summary>
        /// This pairs with the subscription made on every Loaded. Without it, repeated load and
        /// unload cycles would stack duplicate handlers, and each status event would be handled
        /// several times.
        /// </summary>
        private void PageMain_Unloaded(object sender, RoutedEventArgs e)
        {
            UnInitializeEventHandlers();
        }

        /// <summary>
        /// Receives status changes from both places' handlers, and the place argument tells which
        /// one reported. The page switches only on PostCalculationFinished with the cached
        /// StationAutoSwich setting on. For example, Place2 finishing while Place1 is shown brings
        /// Place2 forward, and every other state is ignored.
        /// </summary>
        private void PageMain_MeasurementStatusEventHandler(
            Place.Places place,
            Enums.MeasurementState measurementState,
            DateTime measurementTime)
        {
            bool StationAutoSwitch = false;

            // Lấy giá trị autoswicth station tại thời điểm workingmode
            ConfigurationManager.RefreshSection("appSettings");
            string appPath = System.Reflection.Assembly.GetEntryAssembly().Location.Replace(".EXE", ".exe") + ".config";
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = appPath;

            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

            // Lấy giá trị của key StationAutoSwitch
            StationAutoSwitch = ServiceCache.UserSettings.Model.StationAutoSwich;

            if ((measurementState == Enums.MeasurementState.PostCalculationFinished) && StationAutoSwitch)
            {
                this.SwitchToPlace(place);
            }
        }

        /// <summary>
        /// Navigating away raises Unloaded, so measurement events are no longer handled until the
        /// page is loaded again.
        /// </summary>
        private void ButtonHistory_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            using (new ExecutionLogger("PageMain.ButtonHistory_Click"))
            {
                NavigationService.Navigate(new PageHistory());
                App.Current.MainWindow.Title = "History";
            }
        }

        private void ButtonSetup_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            using (new ExecutionLogger("PageMain.ButtonSetup_Click"))
            {
            }
        }

        private void ButtonAlternateView_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and SetView treats only true as the compact view. Both
            // false and null therefore show the charts.
            SetView(ButtonAlternateView.IsChecked);
        }

        /// <summary>
        /// The page is dimmed to half opacity while the Windows Forms about box is open, and
        /// FormClosed restores full opacity. Show is non-modal, so the page still accepts input in
        /// the meantime.
        /// </summary>
        private void ButtonAbout_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Opacity = 0.5;
            AboutBox myNewForm = new AboutBox();
            myNewForm.FormClosed += ((s, a) => Opacity = 1);
            myNewForm.StartPosition = FormStartPosition.CenterScreen;
            myNewForm.Show();
        }

        private void ButtonTroubleShoot_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // After navigating by pack URI, an IO request with Out16 set to null is sent through
            // the troubleshooting client. The view model must already be stored in
            // App.Current.Properties under "ViewModelTroubleShoot".
            NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Pages/PageTroubleShoot.xaml"));
            App.Current.MainWindow.Title = "Troubleshoot";

            ViewModelTroubleShoot vmt = App.Current.Properties["ViewModelTroubleShoot"] as ViewModelTroubleShoot;
            vmt.ModelTroubleShoot.TroubleShootingClient.Execute(new MlgOperationArgumentTroubleshootIORequest() { Out16 = null });
        }

        private void ButtonSwitchToPlace1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SwitchToPlace(Place.Places.Place1);
        }

        private void ButtonSwitchToPlace2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SwitchToPlace(Place.Places.Place2);
        }

        /// <summary>
        /// The compact view collapses each chart and sets its column to Auto, so the column takes
        /// only the collapsed chart's size. The normal view shows the charts again in a 2.8-star
        /// column. Both places change together, so switching places keeps the same layout.
        /// </summary>
        private void SetView(bool? toggleButtonChecked)
        {
            if (toggleButtonChecked == true)
            {
                UserControlMeasurementPlace1.UserControlChart.Visibility = System.Windows.Visibility.Collapsed;
                UserControlMeasurementPlace1.ChartColumnDefinition.Width = GridLength.Auto;
                UserControlMeasurementPlace2.UserControlChart.Visibility = System.Windows.Visibility.Collapsed;
                UserControlMeasurementPlace2.ChartColumnDefinition.Width = GridLength.Auto;
            }
            else
            {
                UserControlMeasurementPlace1.UserControlChart.Visibility = System.Windows.Visibility.Visible;
                UserControlMeasurementPlace1.ChartColumnDefinition.Width = new GridLength(2.8, GridUnitType.Star);

                UserControlMeasurementPlace2.UserControlChart.Visibility = System.Windows.Visibility.Visible;
                UserControlMeasurementPlace2.ChartColumnDefinition.Width = new GridLength(2.8, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Shows the requested place's control, hides the other one, and leaves visible only the
        /// button that switches to the other place. The initialize flag is passed to SetPlace. The
        /// troubleshooting tab index follows the place: 0 for Place1 and 1 for Place2. A value that
        /// matches neither case changes nothing.
        /// </summary>
        private void SwitchToPlace(Place.Places place, bool initialize = false)
        {
            switch (place)
            {
                case Place.Places.Place1:
                    this.ButtonSwitchToPlace2.Visibility = System.Windows.Visibility.Visible;
                    this.ButtonSwitchToPlace1.Visibility = System.Windows.Visibility.Collapsed;

                    // UserControl
                    //  Place2
                    this.UserControlMeasurementPlace2.Visibility = System.Windows.Visibility.Collapsed;
                    //  Place1
                    this.UserControlMeasurementPlace1.Visibility = System.Windows.Visibility.Visible;
                    this.UserControlMeasurementPlace1.SetPlace(Place.Places.Place1, initialize);

                    // TroubleShooting
                    ViewModelTroubleShoot viewModelTroubleShootP1 = App.Current.Properties["ViewModelTroubleShoot"] as ViewModelTroubleShoot;
                    viewModelTroubleShootP1.ModelTroubleShoot.SelectedTabIndex = 0;
                    break;

                case Place.Places.Place2:
                    this.ButtonSwitchToPlace2.Visibility = System.Windows.Visibility.Collapsed;
                    this.ButtonSwitchToPlace1.Visibility = System.Windows.Visibility.Visible;

                    // UserControl
                    //  Place1
                    this.UserControlMeasurementPlace1.Visibility = System.Windows.Visibility.Collapsed;
                    //  Place2
                    this.UserControlMeasurementPlace2.Visibility = System.Windows.Visibility.Visible;
                    this.UserControlMeasurementPlace2.SetPlace(Place.Places.Place2, initialize);

                    // TroubleShooting
                    ViewModelTroubleShoot viewModelTroubleShootP2 = App.Current.Properties["ViewModelTroubleShoot"] as ViewModelTroubleShoot;
                    viewModelTroubleShootP2.ModelTroubleShoot.SelectedTabIndex = 1;
                    break;
            }
        }

        /// <summary>
        /// Subscribes the same method to both places' handlers, taken from the factory instance,
        /// and the callback's place argument tells them apart.
        /// </summary>
        private void InitializeEventHandlers()
        {
            var factory = MeasurementCallbackHandlerFactory.Instance;

            var handler1 = factory.GetHandler(Place.Places.Place1);
            handler1.MeasurementStatusEventHandler += new MlgClientMultiLabGlobal.MeasurementStatus(PageMain_MeasurementStatusEventHandler);

            var handler2 = factory.GetHandler(Place.Places.Place2);
            handler2.MeasurementStatusEventHandler += new MlgClientMultiLabGlobal.MeasurementStatus(PageMain_MeasurementStatusEventHandler);
        }

        private void UnInitializeEventHandlers()
        {
            var factory = MeasurementCallbackHandlerFactory.Instance;
            var handler1 = factory.GetHandler(Place.Places.Place1);
            var handler2 = factory.GetHandler(Place.Places.Place2);

            // Removal uses newly created delegates. This still matches the ones added in
            // InitializeEventHandlers, because delegate equality compares target and method.
            handler1.MeasurementStatusEventHandler -= new MlgClientMultiLabGlobal.MeasurementStatus(PageMain_MeasurementStatusEventHandler);
            handler2.MeasurementStatusEventHandler -= new MlgClientMultiLabGlobal.MeasurementStatus(PageMain_MeasurementStatusEventHandler);
        }
    }
}
