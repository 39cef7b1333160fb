/*
 * Dialog that connects on its own after 20 seconds without input. A WinForms timer compares the
 * clock with a deadline and, once the deadline has passed, runs the view model's SaveCommand if it
 * can execute. Key-down and mouse-move messages, caught both by a window procedure hook and by a
 * WinForms message filter, push the deadline forward, while any mouse press inside the window or
 * an Add or Cancel click switches auto connect off. The Save button shows the seconds left while
 * the countdown applies, and the view model's Closed event disposes the timer and sets
 * DialogResult.
 */
using Cynerix.iM2.Localization;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction-Logic for WindowRemoteInstrumentConnection.xaml
    /// </summary>
    public partial class WindowRemoteInstrumentConnection : Cynerix.MultilabGlobal.Wpf.Client.View.Base.WindowBase, IMessageFilter
    {
        #region Fields

        /// <summary>
        /// Created on the constructing thread, so Post runs its work on this window's dispatcher.
        /// </summary>
        private System.Threading.SynchronizationContext _context = null;//Current synchronization context

        //------->Timer, mousewheel detection and inactivity-timeout helping fields
        //The timeout period is 20 seconds
        private TimeSpan _timeoutSpan = TimeSpan.FromSeconds(20.0); //Timeout period

        /// <summary>
        /// Stays at MaxValue only until the constructor sets the first deadline of now plus 20
        /// seconds.
        /// </summary>
        private DateTime _timeout = DateTime.MaxValue;              //Absolute time of next time the timer should cause timeout (if not disabled)
        //if timeout or Save button was pressed intentionally, then disable timeout
        private volatile bool _timeoutEnabled = true;               //If this is set, the save command is executed when the timeout has elapsed
        /// <summary>
        /// Interval is left at its default of 100 ms, so the deadline is checked and the label
        /// refreshed about ten times a second.
        /// </summary>
        private System.Windows.Forms.Timer _timer = null;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Standard c'tor
        /// </summary>
        public WindowRemoteInstrumentConnection()
        {
            this.InitializeComponent();
            this._context = new System.Windows.Threading.DispatcherSynchronizationContext();
            // Clicking Add or Cancel turns auto connect off, so the countdown does not override
            // that choice.
            this.ButtonAdd.Click += (_, e) => { this._timeoutEnabled = false;};
            this.ButtonCancel.Click += (_, e) => { this._timeoutEnabled = false; };
            this.ButtonAdd.Click += (_, e) => { this._timeoutEnabled = false; };
            // Registered here and removed in Closed, so the application's message loop stops
            // calling this window once it is closed.
            System.Windows.Forms.Application.AddMessageFilter(this);
            this.Closed += (_, e) =>
            {
                System.Windows.Forms.Application.RemoveMessageFilter(this);
                if (_timer != null)
                    _timer.Dispose();
            };

            this.PreviewMouseDown += WindowRemoteInstrumentConnection_PreviewMouseDown;
            #region Timer for timeout initialization
            this._timeout = DateTime.Now + _timeoutSpan;
            this._timer = new System.Windows.Forms.Timer();
            _timer.Tick += timer_Tick;
            _timer.Enabled = true;
            #endregion
            // Must follow the timer creation, since ShowRemaining reads _timer.Enabled.
            ShowRemaining();
            this.DataContext = new Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelRemoteInstrumentConnection();
            ((Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelRemoteInstrumentConnection)this.DataContext).Closed
                += (r) => 
                { 
                    // Disposing the timer stops further ticks before setting DialogResult closes
                    // the dialog.
                    if (_timer!=null) 
                        _timer.Dispose(); 
                    this.DialogResult = r; 
                };
            this.Loaded += (sender, e) =>
            {
            };
        }

        private void WindowRemoteInstrumentConnection_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any mouse press counts as a deliberate interaction: the countdown stops, and the
            // button shows the plain label. Nothing here turns it back on.
            this._timeoutEnabled = false;
            ShowRemaining();
        }


        private void ShowRemaining()
        {
            // With an empty instrument list the plain label is shown, even though the timer may
            // still trigger the save.
            bool hasItems = this.ListBoxInstruments.Items.Count > 0;
            if (this._timer.Enabled && this._timeoutEnabled && hasItems)
            {
                TimeSpan span = this._timeout - DateTime.Now;
                // Remaining time is rounded up, so 12.3 seconds left shows as 13 rather than 12.
                this.ButtonSave.Content = LocalizationManager.GetTranslatedText("ConnectWithTimeout", ((int)Math.Ceiling(span.TotalSeconds)).ToString());
            }
            else
            {
                this.ButtonSave.Content = LocalizationManager.GetTranslatedText("Connect");
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // A key press or mouse move only pushes the deadline back by a full 20 seconds;
                // unlike a mouse press, it leaves auto connect on.
                case 0x0100:  // WM_KEYDOWN
                case 0x0200: // WM_MOUSEMOVE
                    if (this._timer.Enabled)
                    {
                        this._timeout = DateTime.Now + this._timeoutSpan;
                        ShowRemaining();
                    }
                    // Left unhandled so WPF still processes the input normally.
                    handled = false;
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Applies the same deadline reset to messages passing through the WinForms message loop;
        /// returning false lets every message continue to its target.
        /// </summary>
        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case 0x0100:  // WM_KEYDOWN
                case 0x0200: // WM_MOUSEMOVE
                    if (this._timer.Enabled)
                    {
                        this._timeout = DateTime.Now + this._timeoutSpan;
                        ShowRemaining();
                    }
                    break;
            }
            return false;
        }
        #endregion Constructors

        #region EventHandlers
        /// <summary>
        /// Timer callback invokes the click-event of the save-Button if this window is timed-out
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // The timer is not stopped here. Later ticks post the save again while auto connect
            // stays on and the deadline stays passed, until the Closed handler disposes the timer.
            if (this._timeoutEnabled && DateTime.Now > this._timeout)
            {
                _context.Post((_) => 
                    { 
                        if (((Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelRemoteInstrumentConnection)this.DataContext).SaveCommand.CanExecute(null)) 
                            ((Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelRemoteInstrumentConnection)this.DataContext).SaveCommand.Execute(null); 
                    }, null);
            }
            else
            {
                if (!this._timeoutEnabled)
                {
                    // With auto connect off, the deadline keeps sliding to 20 seconds after the
                    // latest tick.
                    this._timeout = DateTime.Now + this._timeoutSpan;
                }
                // Posted to the captured context so the label update runs on the dispatcher
                // thread.
                _context.Post((_) => { ShowRemaining(); }, null);
            }
        }
        #endregion EventHandlers
    }
}
