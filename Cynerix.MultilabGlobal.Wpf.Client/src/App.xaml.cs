using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Windows.Threading;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Proxies;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// The client program. Started as Cynerix.MultilabGlobal.Wpf.Client.exe, optionally with
    /// "--target &lt;host&gt;" to reach the service on another machine (the endpoints of App.config with
    /// localhost replaced by the host). It loads the service's lists and the user settings, connects
    /// the troubleshooting callbacks and opens the main window with page Main.
    /// </summary>
    public partial class App : Application, INotifyPropertyChanged
    {
        private ViewTitle _viewTitle;
        private bool _hasHardwareErrors;
        private bool _clientsLocked;

        public event PropertyChangedEventHandler PropertyChanged;

        public static new App Current
        {
            get { return Application.Current as App; }
        }

        /// <summary>The UI thread's context: callbacks from the service are posted to it.</summary>
        public SynchronizationContext Context { get; private set; }

        public ViewTitle ViewTitle
        {
            get { return _viewTitle; }
            set
            {
                _viewTitle = value;
                SetViewTitle(LocalizationManager.GetTranslatedText(value.ToString()));
            }
        }

        /// <summary>The title text the page headers show.</summary>
        public string ViewTitleText { get; private set; }

        public void SetViewTitle(string title)
        {
            ViewTitleText = title;
            OnPropertyChanged("ViewTitle");
        }

        /// <summary>While true (firmware update, hardware test ...) no client shows the busy window.</summary>
        public bool ClientsLocked
        {
            get { return _clientsLocked; }
            set
            {
                _clientsLocked = value;
                OnPropertyChanged("ClientsLocked");
            }
        }

        public bool HasHardwareErrors
        {
            get { return _hasHardwareErrors; }
            set
            {
                if (_hasHardwareErrors == value)
                    return;
                _hasHardwareErrors = value;
                OnPropertyChanged("HasHardwareErrors");
            }
        }

        public XmlLanguage XmlLanguage
        {
            get { return XmlLanguage.GetLanguage(LocalizationManager.Culture.IetfLanguageTag); }
        }

        public bool DisplayMeasurementInterval { get; set; }

        public SettingsDetails CurrentSettingsDetails { get; set; }

        public CustomerInfo CurrentCustomerInfo { get; set; }

        public ModelParameters ModelParameters { get; private set; }

        public ViewModelUserSettings ViewModelUserSettings { get; set; }

        public ViewModelMain ViewModelMain { get; private set; }

        public bool HasUSBInputDevice
        {
            get { return Utils.HasUSBInputDevice; }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Context = SynchronizationContext.Current ?? new DispatcherSynchronizationContext(Dispatcher);

            int target = Array.IndexOf(e.Args, "--target");
            if (target >= 0 && target + 1 < e.Args.Length)
                ProxyEndpointsConfiguration.RegisterAddressesForTarget(e.Args[target + 1]);

            try
            {
                ServiceCache.Cache();
                CurrentSettingsDetails = Utils.GetSettingsDetailsByVersionId(Utils.GetCurrentVersionId());
                CurrentCustomerInfo = Utils.GetCustomerInfo();
            }
            catch (Exception ex) when (ex is System.ServiceModel.CommunicationException || ex is TimeoutException || ex is InvalidOperationException)
            {
                OnServiceNotReachable(ex, e.Args);
                return;
            }
            ModelParameters = new ModelParameters();
            Properties["SecurityManager"] = SecurityManager.Instance;

            var userSettings = new ViewModelUserSettings();
            ModelUserSettings stored = IsolatedStorage.DeSerializeObject<ModelUserSettings>(IsolatedStorageLocations.MultilabUserSettings.ToString());
            if (stored != null)
                userSettings.Model = stored;
            Properties["UserSettings"] = ViewModelUserSettings = userSettings;
            DisplayMeasurementInterval = userSettings.Model.DisplayMeasurementInterval;
            // The colour scheme of the user settings (dark by default) replaces the dictionary's colours.
            ThemeHelper.ApplyTheme(Resources, ThemeHelper.SelectedScheme);
            if (userSettings.Model.Language != null)
                LocalizationManager.UpdateValues(new System.Globalization.CultureInfo(userSettings.Model.Language.LanguageCode, false));

            var troubleShoot = new ViewModelTroubleShoot();
            Properties["ViewModelTroubleShoot"] = troubleShoot;
            troubleShoot.ModelTroubleShoot.TroubleShootingClient = new MlgClientTroubleShooting(troubleShoot.ModelTroubleShoot);
            troubleShoot.ModelTroubleShoot.TroubleShootingClient.Register();
            Properties["ViewModelExport"] = new ViewModelExport();
            // WindowExport binds its search lists to this resource.
            Resources["ViewModelSource"] = Properties["ViewModelExport"];

            Properties["ViewModelMain"] = ViewModelMain = new ViewModelMain();

            MainWindow = new NavigationWindow
            {
                Title = "Multilab Global",
                ShowsNavigationUI = false,
                WindowState = WindowState.Maximized,
                Content = new Main()
            };
            MainWindow.Show();

            // The license check runs in the background; ViewModelMain reacts to its result.
            Cynerix.MultilabGlobal.Watchdog.Watchdog.Start(TimeSpan.FromMinutes(10));
        }

        /// <summary>
        /// The service does not answer: the client says so and ends. A remote client first offers
        /// the discovery dialog, which writes the chosen host into the endpoint addresses of the
        /// configuration, and then starts again.
        /// </summary>
        private void OnServiceNotReachable(Exception ex, string[] args)
        {
            MessageBox.Show(LocalizationManager.GetTranslatedText("ServiceNotReachable") + Environment.NewLine + ex.Message,
                "Multilab Global", MessageBoxButton.OK, MessageBoxImage.Error);
            var clientType = Utils.GetMlgClientTypeFromConfiguration();
            if (clientType != Cynerix.MultilabGlobal.Service.General.Enums.MlgClientType.Local
                && clientType != Cynerix.MultilabGlobal.Service.General.Enums.MlgClientType.Viewer)
            {
                using (var discovery = new Dialogs.DiscoveryDialog())
                {
                    if (discovery.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        System.Diagnostics.Process.Start(ResourceAssembly.Location,
                            string.Join(" ", args.Select(a => "\"" + a + "\"")));
                }
            }
            Shutdown(1);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Cynerix.MultilabGlobal.Watchdog.Watchdog.Stop();
            MeasurementCallbackHandlerFactory.Instance.UnregisterAll();
            base.OnExit(e);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
