/*
 * Code-behind for the application's main page, which hosts a content frame and a navigation bar.
 * The constructor checks the data-acquisition connection, links the shared ViewModelMain from
 * App.Current.Properties, and picks the start page from the current user's authorization. It then
 * subscribes to Place1 instrument callbacks: a non-Normal state shows a loading window that blocks
 * until the state returns to Normal, and a Normal state or a user-warning change recomputes
 * App.Current.HasHardwareErrors. Each navigation-bar event has two handlers, and
 * NavigateFromUnsavedSetting always runs first so the page being left can veto the change through
 * CancelNavigationFlag. PageMain and PageHistory are cached in App.Current.Properties and reused,
 * and ContentFrame_Navigating disposes the view model of any other page being left.
 */
using Cynerix.iM2.Level2;
using Cynerix.iM2.Level2.WPF.Classes;
using Cynerix.iM2.Level2.WPF.Controls;
using Cynerix.iM2.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using System.Windows.Navigation;
using Cynerix.MultilabGlobal.Wpf.Client.View.Pages;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.ComponentModel;
using System.Windows.Forms;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Argument;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaktionslogik für Main.xaml
    /// </summary>
    public partial class Main : Page
    {
        // ViewModel with properties  
        private ViewModelMain _viewModelMain;

        // Member to define the navigation flag
        private bool _CancelNavigationFlag;
        /// <summary>
        /// Written by NavigateFromUnsavedSetting and read by the Navigate* handler that runs right
        /// after it on the same event. Every handler that sees it set also resets it to false, so a
        /// veto applies to one navigation only.
        /// </summary>
        private bool CancelNavigationFlag
        {
            get { return _CancelNavigationFlag; }
            set { _CancelNavigationFlag = value; }
        }

        /// <summary>
        /// Captured on the constructing thread; if that thread has no context, a new
        /// DispatcherSynchronizationContext is used. Background workers and session events post UI
        /// work through it.
        /// </summary>
        private System.Threading.SynchronizationContext _context = null;

        /// <summary>
        /// True while a lock window is shown. Lock sets it, and the instrument callback clears it
        /// on a Normal state; the worker loop in Lock polls it, so it is volatile to make writes
        /// from other threads visible.
        /// </summary>
        private volatile bool _isLocked = false;
        /// <summary>
        /// Only the first lock of this page's lifetime waits one second before showing its window;
        /// the worker then clears this flag.
        /// </summary>
        private volatile bool _initialLock = true;

        /// <summary>
        /// Constructor of the main class.
        /// This is were all events are connected to the functionality and the main page is initialized.
        /// </summary>
        public Main()
        {
            // Initialize flag
            CancelNavigationFlag = false;           

            // Initialize xaml
            InitializeComponent();

            // Remember synchronization context
            _context = SynchronizationContext.Current ?? new DispatcherSynchronizationContext();

            // Runs before InitializeMain. Any failure is only logged and does not stop
            // construction.
            CheckServiceState();

            // Initialize objects
            InitializeMain();

            // Initialize navigation bar events
            InitializeNavigationBarEventHandlers();

            // Initialize App properties
            App.Current.Properties["NavigatingFromHistory"] = false;

            // Initialize navigation bar connection
            _viewModelMain.NavigationBarIsEnabled_Changed += new ViewModelMain.NavBarIsEnabledChanged_EventDelegate((bool e) =>
                {
                    // Subscribed after InitializeMain, which assigns _viewModelMain; subscribing
                    // before that assignment would dereference null.
                    NavigationBar.IsEnabled = e;
                });

            // Display hardware status control
            try
            {
                // One call supplies both the hardware status and the per-place warning lists. If
                // it throws, neither is set and only a warning is logged.
                List<UserWarning> list = Utils.GetAllUserWarnings();
                GetHardwareStatus(list.Count > 0);
                InitializeUserWarnings(list);
            }
            catch (Exception ex)
            {
                // Ignore exception
                MlgLogger.Instance.WriteLogEntryAssync(ex, "failure retrieving hardware status", System.Diagnostics.TraceEventType.Warning,
                        PriorityFilter.MLG_CLIENT_MAIN);
            }

            // Only Place1 is watched. When clients are not locked globally, a non-Normal state
            // opens at most one lock window, because _isLocked is checked first. A Normal state
            // clears _isLocked, which ends the waiting loop inside Lock.
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Places.Place1, true).InstrumentStateChangedEventHandler +=
                new MlgClientMultiLabGlobal.InstrumentStateChanged((InstrumentState state, string actionKey) =>
                {
                    // While App.Current.ClientsLocked is true, this handler neither opens nor
                    // releases a lock window, so _isLocked keeps its last value.
                    if (!App.Current.ClientsLocked)
                    {
                        if (state == InstrumentState.Normal)
                        {
                            _isLocked = false;
                        }
                        else
                        {
                            if (_isLocked == false)
                                Lock(actionKey);
                        }
                    }

                    // The hardware status is refreshed on Normal regardless of ClientsLocked,
                    // because the warning list is fetched again here.
                    if (state == InstrumentState.Normal)
                    {
                        GetHardwareStatus(Utils.GetAllUserWarnings().Count > 0);
                    }
                });


            // Display hardware status control
            MeasurementCallbackHandlerFactory.Instance.GetHandler(Places.Place1, true).SystemHasUserWarningsEventHandler +=
                    new MlgClientMultiLabGlobal.SystemHasUserWarnings((bool state) =>
                    {
                        // This event already carries the has-warnings flag, so no fetch of the
                        // warning list is needed here.
                        GetHardwareStatus(state);
                    });
        }

        /// <summary>
        /// Sets App.Current.HasHardwareErrors to true if any component of the latest test result
        /// requires attention or if user warnings exist. For example, three components with one
        /// needing attention and no warnings gives true, and an empty component list with no
        /// warnings gives false. If an exception occurs, the previous value is kept and the error
        /// is logged.
        /// </summary>
        private void GetHardwareStatus(bool hasUserWarnings)
        {
            try
            {
                HardwareTestResults res = Utils.GetLatestHardwareTestResults();
                if (res != null)
                {
                    bool hasErrors = false;
                    foreach (Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponent comp in res.Components)
                    {
                        // The wrapper is built only to evaluate RequiresAttention for the raw
                        // component.
                        HardwareComponentWrapper wrap = new HardwareComponentWrapper() { Component = comp };
                        hasErrors |= wrap.RequiresAttention;
                    }
                    hasErrors |= hasUserWarnings;

                    App.Current.HasHardwareErrors = hasErrors;
                }
                else
                {
                    // A missing test result is treated as a hardware error.
                    App.Current.HasHardwareErrors = true;
                }
            }
            catch (Exception ex)
            {
                // Ignore exception
                MlgLogger.Instance.WriteLogEntryAssync(ex, "failure retrieving hardware status", System.Diagnostics.TraceEventType.Error,
                        PriorityFilter.MLG_CLIENT_MAIN | PriorityFilter.MLG_CLIENT_VERIFICATION | PriorityFilter.MLG_CLIENT_CRYPTO);
            }
        }
        /// <summary>
        /// Replaces both places' warning collections with new ObservableCollections filtered by
        /// place. Warnings for any other place are dropped, and an empty list yields two empty
        /// collections.
        /// </summary>
        private void InitializeUserWarnings(List<UserWarning> warnings)
        {
            _viewModelMain.ViewModelMeasurementPlace1.ModelMeasurement.UserWarnings = new ObservableCollection<UserWarning>(warnings.Where((UserWarning w) => w.Place == Places.Place1));
            _viewModelMain.ViewModelMeasurementPlace2.ModelMeasurement.UserWarnings = new ObservableCollection<UserWarning>(warnings.Where((UserWarning w) => w.Place == Places.Place2));
        }
        /// <summary>
        /// Shows a loading window with the translated action text and keeps it open until _isLocked
        /// becomes false. DoWork runs on a background thread, waits for the lock to end, and posts
        /// the window's display to the captured UI context. RunWorkerCompleted closes the window
        /// and then posts a request to bring this process's window to the front.
        /// </summary>
        private void Lock(string key)
        {
            _isLocked = true;
            BackgroundWorker worker = new BackgroundWorker();
            // The window is created on the thread that calls Lock, before the worker starts; the
            // key is translated through LocalizationManager.
            WindowLoading wl = new WindowLoading(LocalizationManager.GetTranslatedText(key));
            
            worker.DoWork += (object obj, DoWorkEventArgs e ) =>
            {
                if (_initialLock)
                {
                    // This one-second delay applies only to the first lock; later locks show their
                    // window at once.
                    Thread.Sleep(1000);
                    _initialLock = false;
                }

                //HACK: Instead of Dispatcher.Invoke
                Context.Post((_) =>
                    {
                        LightBoxUtils.ShowWindowRelative(wl, null, 2.5, 1.8);
                    }, null);

                // The loop polls every 500 ms, so the window can stay up to about half a second
                // after the state returns to Normal.
                while (_isLocked == true)
                {
                    System.Threading.Thread.Sleep(500);
                }
            };

            worker.RunWorkerCompleted += (object obj, RunWorkerCompletedEventArgs e) =>
            {
                wl.Close();
                // A short pause separates closing the lock window from the bring-to-front request.
                Thread.Sleep(50);

                //HACK: Instead of Dispatcher.Invoke
                Context.Post((_) =>
                    {
                        try
                        {
                            // Searches the top-level windows of the current process for the one
                            // titled WindowTitle. If none matches, Find returns null and the
                            // BringToFront call throws; that exception is caught and logged as a
                            // warning.
                            WindowAdapter[] apps = WindowHelper.GetWindows().Where(w => w.ProcessId == Process.GetCurrentProcess().Id).ToArray();
                            if (apps != null && apps.Length > 0)
                            {
                                List<WindowAdapter> lsAdapters = apps.ToList();
                                WindowAdapter mlaAdapter = lsAdapters.Find(w => w.Title == WindowTitle);
                                mlaAdapter.BringToFront();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Ignore exception
                            MlgLogger.Instance.WriteLogEntryAssync(ex, "failure bringing im2 to front", TraceEventType.Warning,
                                    PriorityFilter.MLG_CLIENT_MAIN);
                        }
                    }, null);
            };

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Returns the context captured in the constructor; SetHomePage and Lock post their UI work
        /// through it.
        /// </summary>
        public SynchronizationContext Context
        {
            get
            {
                return _context;
            }
        }
        /// <summary>
        /// get the workspace frame (gui for the application content) of the main window
        /// </summary>
        public System.Windows.Controls.Frame Workspace
        {
            // Exposes ContentFrame, so code outside this page can navigate the workspace.
            get

            {
                return this.ContentFrame;
            }
        }

        /// <summary>
        /// Sets the main page depending on security level
        /// </summary>
        private void SetHomePage()
        {
            // A null SecurityManager makes the null-conditional chain yield null, which counts as
            // not authorized.
            SecurityManager mng = Classes.SecurityInstance.Instance.SecurityManager;
            bool auth = mng?.Current.IsAuthorized(Tasks.Home) ?? false;

            // Navigation is posted instead of run inline, so it happens after the current message,
            // including during construction.
            Context.Post((_) =>
                {
                    if (auth)
                    {
                        // PageMain is created once and cached in App.Current.Properties;
                        // NavigateToHomePage navigates back to that same instance.
                        if (App.Current.Properties["PageMainInstance"] == null)
                            App.Current.Properties["PageMainInstance"] = new PageMain();

                        ContentFrame.Navigate(App.Current.Properties["PageMainInstance"]);

                        // A second, nested post creates PageHistory after the home navigation has
                        // been issued. It uses ViewModelMain.CurrentPlace at that moment, and
                        // NavigateToHistoryPage creates the page lazily if it is still missing.
                        Context.Post((unused) =>
                        {
                            if (App.Current.Properties["PageHistoryInstance"] == null)
                                App.Current.Properties["PageHistoryInstance"] = new PageHistory((App.Current.Properties["ViewModelMain"] as ViewModelMain).CurrentPlace);
                        }, null);
                        
                        App.Current.ViewTitle = ViewTitle.ActualMeasurement;
                    }
                    else
                    {
                        // Unauthorized users get a page loaded by URI, which is not cached.
                        ContentFrame.Source = new Uri("pack://application:,,,/View/Mockup/PageNotAuthorized.xaml");
                        App.Current.ViewTitle = ViewTitle.NotAuthorized;
                    }
                }, null);
        }

        /// <summary>
        /// Initializes the main view.
        /// </summary>
        private void InitializeMain()
        {
            // Connect session change event with matching action
            SecurityManager mng = Classes.SecurityInstance.Instance.SecurityManager;
            // Without a SecurityManager, session changes are not observed and the home page is
            // chosen only once, at construction.
            if (mng != null)
            {
                mng.SessionChanged += new EventHandler((object sender, EventArgs o) =>
                    {
                        if (_context != null)
                        {
                            // Each session change re-selects the home page on the UI context and
                            // re-enables the navigation bar.
                            _context.Post((_) =>
                                    {
                                        SetHomePage();
                                        // HACK: Due to ViewModelMain.UserRigthUpdate
                                        NavigationBar.IsEnabled = true;
                                    }, null);
                        }
                    });
            }

            // Link to data model
            this.DataContext = _viewModelMain = (ViewModelMain)App.Current.Properties["ViewModelMain"];

            // SetHomePage reads ViewModelMain from App.Current.Properties inside a posted
            // callback, so the view model must already be stored there.
            SetHomePage();
        }

        /// <summary>
        /// Viewer clients skip the check. Any other client type that is not connected to a
        /// data-acquisition source gets a notice that no measurements can be performed. Exceptions
        /// are logged as warnings.
        /// </summary>
        private void CheckServiceState()
        {
            try
            {
                if (Utils.GetMlgClientTypeFromConfiguration() != MlgClientType.Viewer 
                    && Utils.IsServiceConnectedToDAQ() == false)
                {
                    WindowGeneralConfirmation.Show(
                                LocalizationManager.GetTranslatedText("TheMLGServiceisnotconnectedtoadataaquisitionsourcenomeasurementscanbeperformed"),
                                LocalizationManager.GetTranslatedText("NoDAQ"),
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk, null);
                }
            }
            catch (Exception ex)
            {
                // Ignore exception
                MlgLogger.Instance.WriteLogEntryAssync(ex, "failure retrieving connected to DAQ", System.Diagnostics.TraceEventType.Warning,
                        PriorityFilter.MLG_CLIENT_MAIN);
            }
        }

        /// <summary>
        /// Initalizes the navigation bar event handlers
        /// </summary>
        private void InitializeNavigationBarEventHandlers()
        {
            // Unsaved settings
            this.NavigationBar.NavigateToHomePage += new EventHandler(this.NavigateFromUnsavedSetting);
            // Multicast handlers run in the order they were added, so NavigateFromUnsavedSetting
            // is registered before each target handler to set CancelNavigationFlag before the
            // target reads it. ActivateSettingPreset has no such guard.
            this.NavigationBar.NavigateToHomePage += new EventHandler(this.NavigateToHomePage);
            this.NavigationBar.NavigateToHistoryPage += new EventHandler(this.NavigateFromUnsavedSetting);
            this.NavigationBar.NavigateToHistoryPage += new EventHandler(this.NavigateToHistoryPage);
            this.NavigationBar.NavigateToTroubleShootPage += new EventHandler(this.NavigateFromUnsavedSetting);
            this.NavigationBar.NavigateToTroubleShootPage += new EventHandler(this.NavigateToTroubleShootPage);
            this.NavigationBar.NavigateToSettingsPage += new EventHandler(this.NavigateFromUnsavedSetting);
            this.NavigationBar.NavigateToSettingsPage += new EventHandler(this.NavigateToSettingsPage);
            this.NavigationBar.NavigateToAboutPage += new EventHandler(this.NavigateFromUnsavedSetting);
            this.NavigationBar.NavigateToAboutPage += new EventHandler(this.NavigateToAboutPage);
            this.NavigationBar.NavigateToSystemToolsPage += new EventHandler(this.NavigateFromUnsavedSetting);
            this.NavigationBar.NavigateToSystemToolsPage += new EventHandler(this.NavigateToSystemToolsPage);
            this.NavigationBar.NavigateToLoginPage += new EventHandler(this.NavigateFromUnsavedSetting);
            this.NavigationBar.NavigateToLoginPage += new EventHandler(this.NavigateToLoginPage);
            this.NavigationBar.NavigateToUserSettingsPage += new EventHandler(this.NavigateFromUnsavedSetting);
            this.NavigationBar.NavigateToUserSettingsPage += new EventHandler(this.NavigateToUserSettingPage);
            this.NavigationBar.ActivateSettingPreset += new EventHandler(this.SettingPresetChanged);
        }

        /// <summary>
        /// Sends a cancel if there are unsaved settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NavigateFromUnsavedSetting(object sender, EventArgs e)
        {
            // Only a current page that implements INavigating can veto navigation; for any other
            // page, or a null frame, the flag is left unchanged.
            Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs cancelArgs = new Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs.CancelNavigationEventArgs();
            if (ContentFrame != null)
            {
                if (ContentFrame.Content is INavigating)
                {
                    ((INavigating)ContentFrame.Content).Navigating(cancelArgs);
                    CancelNavigationFlag = cancelArgs.CancelNavigation;
                }
            }
        }

        /// <summary>
        /// Navigates to the home page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void NavigateToHomePage(object sender, EventArgs e)
        {
            // Navigation happens only when the frame is on neither PageMain nor PageUserSettings
            // and no veto is pending, so Home never leaves PageUserSettings. Otherwise the flag is
            // reset and the navigation bar's button state is re-initialized for the current page.
            if ((ContentFrame.Content.GetType() != typeof(PageMain))
                && !CancelNavigationFlag
                && ContentFrame.Content.GetType() != typeof(PageUserSettings))
            {
                // Relies on SetHomePage having cached the PageMain instance.
                ContentFrame.Navigate(App.Current.Properties["PageMainInstance"]);
            }
            else
            {
                // Resetting the flag here lets the next navigation event start without a veto.
                CancelNavigationFlag = false;
                if (ContentFrame.Content.GetType() != typeof(PageUserSettings))
                    NavigationBar.InitializeSettingsButton();
                else
                    NavigationBar.InitializeUserSettingsButton();
            }
        }
        private void NavigateToHistoryPage(object sender, EventArgs e)
        {
            // The history page is reused across visits; it is created here only if SetHomePage's
            // deferred creation has not run yet.
            if ((ContentFrame.Content.GetType() != typeof(PageHistory)) && !CancelNavigationFlag)
            {
                if (App.Current.Properties["PageHistoryInstance"] == null)
                    App.Current.Properties["PageHistoryInstance"] = new PageHistory((App.Current.Properties["ViewModelMain"] as ViewModelMain).CurrentPlace);

                ContentFrame.Navigate(App.Current.Properties["PageHistoryInstance"]);
                App.Current.ViewTitle = ViewTitle.History;

            }
            else
            {
                CancelNavigationFlag = false;
                if (ContentFrame.Content.GetType() != typeof(PageUserSettings))
                    NavigationBar.InitializeSettingsButton();
                else
                    NavigationBar.InitializeUserSettingsButton();
            }
        }

        private void NavigateToTroubleShootPage(object sender, EventArgs e)
        {
            if ((ContentFrame.Content.GetType() != typeof(PageTroubleShoot)) && !CancelNavigationFlag)
            {
                // After loading the page by URI, an IO request with a null Out16 is sent at once
                // through the troubleshoot view model in App.Current.Properties. That view model
                // is kept alive because ContentFrame_Navigating skips disposing it.
                ContentFrame.Source = new Uri("pack://application:,,,/View/Pages/PageTroubleShoot.xaml");
                (App.Current.Properties["ViewModelTroubleShoot"] as ViewModelTroubleShoot).ModelTroubleShoot
                    .TroubleShootingClient.ServiceConnection.Execute(new MlgOperationArgumentTroubleshootIORequest() { Out16 = null });
            }
            else
            {
                CancelNavigationFlag = false;
                if (ContentFrame.Content.GetType() != typeof(PageUserSettings))
                    NavigationBar.InitializeSettingsButton();
                else
                    NavigationBar.InitializeUserSettingsButton();
            }
        }


        private void NavigateToSettingsPage(object sender, EventArgs e)
        {
            // Unlike the other handlers, the cancel branch here only re-initializes the
            // user-settings button, and only when the frame is on PageUserSettings.
            if ((ContentFrame.Content.GetType() != typeof(PageSettingsList)) && !CancelNavigationFlag)
            {
                App.Current.ViewTitle = ViewTitle.Settings;
                ContentFrame.Source = new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml");
            }
            else
            {
                CancelNavigationFlag = false;
                if (ContentFrame.Content.GetType() == typeof(PageUserSettings))
                    NavigationBar.InitializeUserSettingsButton();

            }
        }

        private void NavigateToAboutPage(object sender, EventArgs e)
        {
            if ((ContentFrame.Content.GetType() != typeof(PageAbout)) && !CancelNavigationFlag)
            {
                ContentFrame.Source = new Uri("pack://application:,,,/View/Mockup/PageAbout.xaml");
            }
            else
            {
                CancelNavigationFlag = false;
                if (ContentFrame.Content.GetType() != typeof(PageUserSettings))
                    NavigationBar.InitializeSettingsButton();
                else
                    NavigationBar.InitializeUserSettingsButton();

            }
        }

        private void NavigateToSystemToolsPage(object sender, EventArgs e)
        {
            if ((ContentFrame.Content.GetType() != typeof(PageSystemTools)) && !CancelNavigationFlag)
            {
                ContentFrame.Source = new Uri("pack://application:,,,/View/Mockup/PageSystemTools.xaml");
            }
            else
            {
                CancelNavigationFlag = false;
                if (ContentFrame.Content.GetType() != typeof(PageUserSettings))
                    NavigationBar.InitializeSettingsButton();
                else
                    NavigationBar.InitializeUserSettingsButton();

            }
        }

        private void NavigateToUserSettingPage(object sender, EventArgs e)
        {
            if ((ContentFrame.Content.GetType() != typeof(Cynerix.MultilabGlobal.Wpf.Client.View.Mockup.PageUserSettings)) && !CancelNavigationFlag)
            {
                // Navigates through the frame's NavigationService with a URI rather than by
                // setting Source as the other handlers do.
                ContentFrame.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageUserSettings.xaml"));

                App.Current.ViewTitle = ViewTitle.UserSettings;
            }
            else
            {
                CancelNavigationFlag = false;
                // The cancel branch always re-initializes the settings button, because the frame
                // is either already on user settings or the navigation was vetoed.
                NavigationBar.InitializeSettingsButton();
            }
        }

        private void NavigateToLoginPage(object sender, EventArgs e)
        {
            //HACK: Instead of IsDialogOpen property
            ModelLogin model = new Model.ModelLogin();
            // Shows PageLogin modally over this page and continues only if it returns true. This
            // handler never reads or resets CancelNavigationFlag.
            bool? res = LightBoxUtils.ShowWindowRelative(new PageLogin(model), this, 2, 2);
            if (res.HasValue && res.Value)
            {
                string pin = model.Pin;

                // Check for reset all pins
                SecurityManager mng = Classes.SecurityInstance.Instance.SecurityManager;
                if (mng != null)
                {
                    // Collects every security level for which the entered PIN is a reset PIN; one
                    // or more matches trigger the reset-all-PINs warning.
                    var lsLevel = mng.SecurityLevels.Where((SecurityLevel s) =>
                        {
                            return s.VerifyPinReset(pin);

                        }).ToList();
                    if (lsLevel.Count() > 0)
                    {
                        // Reset all PINs
                        WindowResetPinWarning wrpw = new WindowResetPinWarning(model);
                        res = LightBoxUtils.ShowWindowRelative(wrpw, this, 2, 2);
                        // The success message appears only if the reset warning window also
                        // returns true.
                        if (res.HasValue && res.Value)
                        {
                            WindowGeneralConfirmation.Show(
                                LocalizationManager.GetTranslatedText("Pinsresetwithsuccess"),
                                LocalizationManager.GetTranslatedText("Resetallpins"),
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk, null);
                        }
                    }
                }
            }


        }



        private void SettingPresetChanged(object sender, EventArgs e)
        {
            // Forwards the navigation bar as the sender to the view model, which handles the
            // preset change.
            this._viewModelMain.OnSettingPresetCommand(sender);
        }

        /// <summary>
        /// Applies the application's language to each newly loaded page. It also resets the home
        /// button when PageMain is shown and disables the navigation bar while PageSetup is shown.
        /// </summary>
        private void ContentFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // App language property
            if (e.Content is FrameworkElement)
            {
                (e.Content as FrameworkElement).Language = App.Current.XmlLanguage;
            }

            // Home button visibility
            if (e.Content is PageMain)
            {

                NavigationBar.InitializeHomeButton();
            }

            // HACK: Setup not working with wizardcontrol; therefor the navigation bar is enabled by default
            //       we have to disable it in this case.
            if (e.Content is PageSetup)
            {
                NavigationBar.IsEnabled = false;
            }
        }

        private void ContentFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // HACK: Setup not working with wizardcontrol; therefor the navigation bar is enabled by default
            //       we have to disable it in this case.
            if (ContentFrame.Content is PageSetup)
            {
                // Re-enables the navigation bar when leaving PageSetup, undoing the disable done
                // in ContentFrame_Navigated.
                NavigationBar.IsEnabled = true;
            }

            // Dispose the data context of the current page
            try
            {
                // PageMain and PageHistory are skipped because their instances are cached in
                // App.Properties and navigated to again, and PageTroubleShoot because its view
                // model is, so those view models must stay alive. A null DataContext, a
                // DataContext with no Dispose, or a null Content before the first navigation makes
                // the dynamic call throw; that lands in the empty catch.
                if (!(ContentFrame.Content is PageMain) && !(ContentFrame.Content is PageHistory) && !(ContentFrame.Content is PageTroubleShoot))
                {
                    ((dynamic)ContentFrame.Content).DataContext.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This method is called out of the Historscreen
        /// </summary>
        public void JumpToFilteredHistory()
        {
            // Forwards to the navigation bar, which performs the switch to the filtered history.
            this.NavigationBar.JumpToFilteredHistory();
        }
    }
}
