/*
 * Bottom navigation bar that turns button clicks into navigation events for its host and shows or
 * hides each button by the current user's authorization. Visibility and the login button's visual
 * state are recomputed by SetLoginState at construction and on each SessionChanged event, and are
 * applied through a captured SynchronizationContext so the UI changes run on that context's
 * thread. Enabling is separate: UpdateButtonsAccess disables the button of the page just opened
 * and enables the others, except login. Each click handler invokes its event directly, so the host
 * must subscribe to it before the buttons are used.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class MainNavigatinBottom : UserControl
    {
        public MainNavigatinBottom()
        {
            // Required to initialize variables
            InitializeComponent();

            // Captures the context of the thread building the control; if none is installed, a new
            // dispatcher context is made for the current thread's dispatcher.
            _context = SynchronizationContext.Current ?? new System.Windows.Threading.DispatcherSynchronizationContext();
            SetLoginState();

            // The subscription is made only if a security manager exists at construction time; if
            // it is null here, this bar does not follow later session changes.
            if (SecurityInstance.Instance.SecurityManager != null)
            {
                SecurityInstance.Instance.SecurityManager.SessionChanged += delegate(Object sender, EventArgs e)
                {
                    SetLoginState();
                };
            }

            // SetLoginState has only posted its work by now, so this runs first and the posted
            // callback sets the home button's state afterwards.
            this.InitializeHomeButton();
        }

        /// <summary>
        /// The context SetLoginState posts its UI updates through.
        /// </summary>
        public SynchronizationContext Context
        {
            get
            {
                return _context;
            }
        }
        SynchronizationContext _context = null;                


        #region Methodes


        /// <summary>
        /// Initializes the main navigation bar.
        /// </summary>
        public void InitializeHomeButton()
        {
            // UpdateButtonsAccess skips login, so this enables every other button; the next call
            // then disables only Home.
            this.UpdateButtonsAccess(ButtonLogin);
            this.UpdateButtonsAccess(ButtonHome);
        }

        /// <summary>
        /// Initializes the main navigation bar when navigating to SettingsPage.
        /// </summary>
        public void InitializeSettingsButton()
        {
            this.UpdateButtonsAccess(ButtonSettings);
        }

        /// <summary>
        /// Initializes the main navigation bar when navigating to UserSettingsPage.
        /// </summary>
        public void InitializeUserSettingsButton()
        {
            this.UpdateButtonsAccess(ButtonUserSettings);
        }

        /// <summary>
        /// Hidden keeps the button's layout space, unlike Collapsed. Needs a non-null security
        /// manager and Current user.
        /// </summary>
        private Visibility GetVis(Tasks task)
        {
            if (SecurityInstance.Instance.SecurityManager.Current.IsAuthorized(task))
                return Visibility.Visible;
            else
                return Visibility.Hidden;
        }

        /// <summary>
        /// Reads the login state now but applies all UI changes later on the captured context;
        /// logged in means LevelCode above zero. Settings and User Settings both follow the
        /// SettingsVersionsList task, and login is always visible.
        /// </summary>
        private void SetLoginState()
        {
            if (SecurityInstance.Instance.SecurityManager != null)
            {
                bool loggedIn = SecurityInstance.Instance.SecurityManager != null && SecurityInstance.Instance.SecurityManager.Current.LevelCode > 0;

                Context.Post(_ =>
                    {
                        ButtonHome.IsEnabled = false;
                        ButtonAbout.Visibility = GetVis(Tasks.About);
                        ButtonHistory.Visibility = GetVis(Tasks.History);
                        ButtonHome.Visibility = GetVis(Tasks.Home);
                        ButtonLogin.Visibility = Visibility.Visible;
                        ButtonSettings.Visibility = GetVis(Tasks.SettingsVersionsList);
                        ButtonUserSettings.Visibility = GetVis(Tasks.SettingsVersionsList);
                        ButtonSystemTools.Visibility = GetVis(Tasks.SystemTools);
                        ButtonTroubleshoot.Visibility = GetVis(Tasks.Troubleshooter);

                        // These state names must exist in the login button's template; GoToState
                        // returns false and changes nothing otherwise.
                        if (loggedIn)
                            VisualStateManager.GoToState(ButtonLogin, "LoggedInState", true);
                        else
                            VisualStateManager.GoToState(ButtonLogin, "LoggedOutState", true);
                    }, null);
            }
        }
        #endregion Methodes

        #region EventHandlers
        /// <summary>
        /// Raised by the matching click handlers with the clicked button as sender; the host does
        /// the actual page change.
        /// </summary>
        public event EventHandler NavigateToHomePage;
        public event EventHandler NavigateToHistoryPage;
        public event EventHandler NavigateToTroubleShootPage;
        public event EventHandler NavigateToUserSettingsPage;
        public event EventHandler NavigateToSettingsPage;
        public event EventHandler NavigateToAboutPage;
        public event EventHandler NavigateToSystemToolsPage;
        public event EventHandler NavigateToLoginPage;
        public event EventHandler ActivateSettingPreset;


        /// <summary>
        /// Goes over the buttons WPFUtils.FindVisualChildren returns for this control and enables
        /// each one except current, leaving login untouched. For example, passing ButtonHistory
        /// disables History and enables Home, Settings and the rest; a null current, from a sender
        /// that is not a Button, enables them all.
        /// </summary>
        private void UpdateButtonsAccess(Button current)
        {
            foreach (Button b in WPFUtils.FindVisualChildren<Button>(this))
            {
                if (b != this.ButtonLogin) // Skip login button
                    b.IsEnabled = b != current;
            }
        }

        /// <summary>
        /// Unlike UpdateButtonsAccess this does not skip login, so login is enabled along with
        /// every button but History.
        /// </summary>
        public void JumpToFilteredHistory()
        {
            foreach (Button b in WPFUtils.FindVisualChildren<Button>(this))
            {
                b.IsEnabled = b == ButtonHistory ? false : true;
            }
        }
        #endregion EventHandlers
        #region Eventhandler


        // Navigate to HomePage.
        private void ButtonHome_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateButtonsAccess(sender as Button);
            this.NavigateToHomePage.Invoke(sender, e);
        }

        // Navigate to HistoryPage.
        private void ButtonHistory_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateButtonsAccess(sender as Button);
            this.NavigateToHistoryPage.Invoke(sender, e);
        }

        // Navigate to TroubleShootPage.
        private void ButtonTroubleshoot_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateButtonsAccess(sender as Button);
            this.NavigateToTroubleShootPage.Invoke(sender, e);
        }

        // Navigate to SettingsPage (User settings or machine settings).
        private void ButtonSettings_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateButtonsAccess(sender as Button);
            this.NavigateToSettingsPage.Invoke(sender, e);
        }

        // Navigate to AboutPage.
        private void ButtonAbout_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateButtonsAccess(sender as Button);
            this.NavigateToAboutPage.Invoke(sender, e);
        }

        // Navigate to SystemToolsPage.
        private void ButtonSystemTools_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateButtonsAccess(sender as Button);
            this.NavigateToSystemToolsPage.Invoke(sender, e);
        }

        // Login button clicked
        private void ButtonLogin_Click(object sender, RoutedEventArgs e)
        {
            // Works as a toggle: logs out when the level code is above zero, otherwise asks the
            // host to open the login page. It does not call UpdateButtonsAccess, so the other
            // buttons keep their enabled state.
            if (SecurityInstance.Instance.SecurityManager != null)
            {
                // sm exists
                bool loggedIn = SecurityInstance.Instance.SecurityManager != null && SecurityInstance.Instance.SecurityManager.Current.LevelCode > 0;
                if (loggedIn)
                {
                    // we are currently logged in
                    SecurityInstance.Instance.SecurityManager.Logout();
                }
                else
                {
                    // we are currently logged out
                    NavigateToLoginPage.Invoke(sender, e);
                }
                if (_context != null)
                {
                    // The timeout reset is posted, so it runs after this handler returns; a
                    // failure is logged instead of being thrown on the UI thread.
                    _context.Post(_ =>
                    {
                        try
                        {
                            // Reset inactivity timeout
                            SecurityInstance.Instance.SecurityManager.ResetInactivityTimeout();
                        }
                        catch (Exception ex)
                        {
                            MlgLogger.Instance.WriteLogEntryAssync(
                                ex,
                                "Failure resetting timeout",
                                System.Diagnostics.TraceEventType.Error,
                                PriorityFilter.ExceptionFull);
                        }
                    },
                        null);
                }
            }
        }

        //  Navigate to User Settings Page
        private void ButtonUserSettings_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateButtonsAccess(sender as Button);
            this.NavigateToUserSettingsPage.Invoke(sender, e);
        }

        /// <summary>
        /// Disables the clicked button the same way a navigation button does before raising
        /// ActivateSettingPreset.
        /// </summary>
        private void SettingPreset_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateButtonsAccess(sender as Button);
            this.ActivateSettingPreset.Invoke(sender, e);
        }

        // Open the settings presets popup
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PopupSettingsPresets.IsOpen = true;
        }

        // Close the settings presets popup and activate the chosen preset
        private void PresetRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // The popup closes before the event is raised, and the sender passed on is the clicked
            // radio button.
            PopupSettingsPresets.IsOpen = false;
            this.ActivateSettingPreset.Invoke(sender, e);
        }
        #endregion Eventhandler






    }
}
