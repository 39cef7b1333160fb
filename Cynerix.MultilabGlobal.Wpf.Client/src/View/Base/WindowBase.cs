/*
 * Base window that applies the shared BaseWindowStyle, closes itself when the security session
 * changes and ties its lifetime to the main navigation bar. On Loaded it sets the language,
 * disables the navigation bar when DisableNavigationOnShow is true and starts resetting the
 * inactivity timeout on each mouse press. On Unloaded it drops the session subscription,
 * re-enables the bar and disposes the data context. The session handler hands Close to the
 * synchronization context captured at construction, so the close runs on the window's thread.
 * ApplicationTitle turns a resource key into the translated Title.
 */
using System.Windows;
using System;
using System.Windows.Threading;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using System.Threading;
using System.Diagnostics;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Base
{
    public class WindowBase : Window
    {
        #region Fields

        /// <summary>
        /// Captured on the constructing thread. When no context is current, a
        /// DispatcherSynchronizationContext for that thread's current dispatcher is created
        /// instead, so posted work lands on the window's own thread.
        /// </summary>
        private SynchronizationContext _context = null; //Current synchronization context
        /// <summary>
        /// Read both on Loaded and on Unloaded, so it must keep the same value between them for the
        /// disable and the re-enable of the navigation bar to pair up.
        /// </summary>
        private bool _disableNavigationOnShow = true;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initialisierung der Fenster-Basis-Klasse
        /// Es werden die Applikation übergreifenden Stil-Einstellungen geladen
        /// </summary>
        public WindowBase()
        {
            _context = SynchronizationContext.Current ?? new DispatcherSynchronizationContext();
            this.Style = FindResource("BaseWindowStyle") as Style;

            RuntimeChangeWindow();

            if (SecurityInstance.Instance.SecurityManager != null)
            {
                // The matching removal happens either in Unloaded or in the session handler
                // itself, whichever runs first.
                SecurityInstance.Instance.SecurityManager.SessionChanged += SecurityManager_SessionChanged;
            }

            this.Loaded += (s, e) =>
                {
                    try
                    {                        
                        this.Language = App.Current.XmlLanguage;
                        // The as-cast yields null if the ViewModelMain property is missing or of
                        // another type; the resulting exception lands in the catch below and only
                        // goes to debug output.
                        if (this.DisableNavigationOnShow)
                            (Application.Current.Properties["ViewModelMain"] as Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelMain).IsNavigationBarEnabled = false;
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Error occured: " + ex.Message);
                    }
                    //We reset the inactivity tomeout independently of the focus, but we do not give focus to the window 
                    this.PreviewMouseDown += (sender, evnt) =>
                        {
                            if (Application.Current != null)
                            {
                                Cynerix.MultilabGlobal.Service.General.Utils.SecurityManager securityManager = Application.Current.Properties["SecurityManager"] as Cynerix.MultilabGlobal.Service.General.Utils.SecurityManager;
                                if (securityManager != null)
                                {
                                    securityManager.ResetInactivityTimeout();
                                }
                            }
                            // Keeps the press flowing on to the control under the mouse.
                            evnt.Handled = false;
                        };
                };
            this.Unloaded += (s, e) =>
            {
                try
                {

                    if (SecurityInstance.Instance.SecurityManager != null)
                        SecurityInstance.Instance.SecurityManager.SessionChanged -= SecurityManager_SessionChanged;

                    // Re-enabling comes before Dispose, so a data context without a Dispose
                    // method, which makes the dynamic call throw, still leaves the navigation bar
                    // usable.
                    if (this.DisableNavigationOnShow)
                        (Application.Current.Properties["ViewModelMain"] as Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelMain).IsNavigationBarEnabled = true;

                    ((dynamic)this.DataContext).Dispose();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Error occured: " + ex.Message);
                }
            };
        }

        /// <summary>
        /// Initialisierung der Fenster-Basis-Klasse ohne Standard-Stil 
        /// </summary>
        /// <param name="doNotUseStyle">wenn true wird der Standard-Stil nicht verrechnet</param>
        public WindowBase(bool doNotUseStyle)
        {
            // Unlike the parameterless constructor, no style is looked up and no Loaded or
            // Unloaded handlers are attached, so navigation bar toggling, inactivity resets and
            // data context disposal do not happen for windows built this way.
            _context = SynchronizationContext.Current ?? new DispatcherSynchronizationContext();

            RuntimeChangeWindow();

            if (SecurityInstance.Instance.SecurityManager != null)
            {
                SecurityInstance.Instance.SecurityManager.SessionChanged += SecurityManager_SessionChanged;
            }

        }
        private void RuntimeChangeWindow()
        {
            try
            {
            }
            catch
            {
            }


        }

        ~WindowBase()
        {

        }
        #endregion Constructors

        #region SecurityManager_SessionChanged Event Handler
        private void SecurityManager_SessionChanged(object sender, EventArgs e)
        {
            if (_context != null)
            {
                // Unsubscribing first means a second session change cannot post another Close for
                // the same window.
                SecurityInstance.Instance.SecurityManager.SessionChanged -= SecurityManager_SessionChanged;

                // Posting instead of calling Close directly lets the event be raised from any
                // thread; the close itself runs on the captured context.
                _context.Post((_) => { Close(); }, null);
            }
        }
        #endregion


        /// <summary>
        /// The resource key of the window's heading (set in XAML, e.g. "SaveSettings"); the title
        /// bar shows its translated text.
        /// </summary>
        public static readonly DependencyProperty ApplicationTitleProperty =
            DependencyProperty.Register("ApplicationTitle", typeof(string), typeof(WindowBase),
                new PropertyMetadata(null, (d, e) =>
                {
                    var key = e.NewValue as string;
                    // A null or empty key keeps the current Title instead of blanking it.
                    if (!string.IsNullOrEmpty(key))
                        ((Window)d).Title = LocalizationManager.GetTranslatedText(key);
                }));

        public string ApplicationTitle
        {
            get { return (string)GetValue(ApplicationTitleProperty); }
            set { SetValue(ApplicationTitleProperty, value); }
        }

        /// <summary>
        /// The context captured in the constructor, for derived windows and callers that need to
        /// post work to this window's thread.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get { return this._context; } }
        public bool DisableNavigationOnShow { get { return _disableNavigationOnShow; } set { if (_disableNavigationOnShow != value) { _disableNavigationOnShow = value; } } }        
    }
}
