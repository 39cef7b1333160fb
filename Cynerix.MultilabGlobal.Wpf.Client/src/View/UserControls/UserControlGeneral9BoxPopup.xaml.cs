/*
 * Shows a grid of nine buttons as a popup that hides itself after a countdown. Hosts set each
 * button's text and command through dependency properties and subscribe to per-button events,
 * which private handlers raise from the inner buttons' own events. A one-second DispatcherTimer
 * decrements the shared upTime counter and collapses the control at zero. Becoming visible reloads
 * the counter from UpTime and starts the timer. InitHandlers subscribes a reset of upTime to all
 * 27 forwarded events, so any press on a button extends the display by another full UpTime.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using T = Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlGeneral9BoxPopup.xaml
    /// </summary>
    public partial class UserControlGeneral9BoxPopup : UserControl
    {
        #region "Private Members"
        /// <summary>
        /// Created with the default constructor, so it ticks on the dispatcher of the thread that
        /// builds the control. Tick, the visibility handler and the button handlers therefore all
        /// touch upTime on that one thread without locking.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Seconds left before the popup collapses. It is reloaded from UpTime on every show and
        /// every forwarded button event, so this initial 3 is overwritten before the timer first
        /// runs.
        /// </summary>
        int upTime = 3;
        #endregion

        public UserControlGeneral9BoxPopup()
        {
            InitializeComponent();
            // Runs before any host can subscribe, so the countdown reset is the first delegate in
            // each button event's invocation list and runs before host handlers. It also gives
            // every event a subscriber before the forwarders can fire.
            InitHandlers();

            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // A one-second interval makes upTime a count of seconds. With UpTime 3, the ticks at
            // about 1 s, 2 s and 3 s take the counter to 2, 1 and 0, and the popup collapses on
            // the third tick.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);

            this.IsVisibleChanged += (s, e) =>
            {
                // IsVisibleChanged fires on both showing and hiding, so this check picks out the
                // showing case. It reads this control's own Visibility rather than IsVisible. The
                // hide done in the Tick handler sets Collapsed and does not restart the timer. An
                // IsVisible change caused by an ancestor restarts it whenever Visibility is still
                // Visible.
                if (this.Visibility == Visibility.Visible)
                {
                    // Reloads the counter so each show gets the full UpTime, even if an earlier
                    // countdown was left part-way when the control was hidden some other way.
                    upTime = UpTime;
                    dispatcherTimer.Start();
                }
            };

            // The XAML bindings use bare paths, so they resolve against this control through the
            // DataContext of the root element. The control itself keeps the inherited DataContext,
            // so host bindings on this control's properties resolve against the host's context.
            var root = Content as FrameworkElement;
            // Skipped when Content is not a FrameworkElement; the bare-path bindings then resolve
            // against the inherited context instead of this control.
            if (root != null) root.DataContext = this;
        }

        /// <summary>
        /// Counts down one second per tick. On reaching exactly zero it collapses the control and
        /// stops the timer, so no further ticks arrive until the next show starts it again.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            upTime--;
            // UpTime must be at least 1 for the popup to close itself. A value of 0 or less is
            // decremented past zero on the first tick, so this equality never matches and the
            // timer keeps running.
            if (upTime == 0)
            {
                // Setting Collapsed raises IsVisibleChanged when the control was shown. That
                // handler sees Collapsed and leaves the timer alone, so the Stop below is what
                // ends the countdown.
                this.Visibility = Visibility.Collapsed;
                dispatcherTimer.Stop();
            }
        }

        #region Dependency Properites

        /// <summary>
        /// Text for each of the nine buttons. They are registered without metadata, so each is null
        /// until the host sets or binds it.
        /// </summary>
        public static readonly DependencyProperty Button1TextProperty = DependencyProperty.Register("Button1Text", typeof(string), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button2TextProperty = DependencyProperty.Register("Button2Text", typeof(string), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button3TextProperty = DependencyProperty.Register("Button3Text", typeof(string), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button4TextProperty = DependencyProperty.Register("Button4Text", typeof(string), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button5TextProperty = DependencyProperty.Register("Button5Text", typeof(string), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button6TextProperty = DependencyProperty.Register("Button6Text", typeof(string), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button7TextProperty = DependencyProperty.Register("Button7Text", typeof(string), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button8TextProperty = DependencyProperty.Register("Button8Text", typeof(string), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button9TextProperty = DependencyProperty.Register("Button9Text", typeof(string), typeof(UserControlGeneral9BoxPopup));


        public string Button1Text
        {
            get { return (string)GetValue(Button1TextProperty); }
            set { SetValue(Button1TextProperty, value); }
        }

        public string Button2Text
        {
            get { return (string)GetValue(Button2TextProperty); }
            set { SetValue(Button2TextProperty, value); }
        }

        public string Button3Text
        {
            get { return (string)GetValue(Button3TextProperty); }
            set { SetValue(Button3TextProperty, value); }
        }

        public string Button4Text
        {
            get { return (string)GetValue(Button4TextProperty); }
            set { SetValue(Button4TextProperty, value); }
        }

        public string Button5Text
        {
            get { return (string)GetValue(Button5TextProperty); }
            set { SetValue(Button5TextProperty, value); }
        }

        public string Button6Text
        {
            get { return (string)GetValue(Button6TextProperty); }
            set { SetValue(Button6TextProperty, value); }
        }

        public string Button7Text
        {
            get { return (string)GetValue(Button7TextProperty); }
            set { SetValue(Button7TextProperty, value); }
        }

        public string Button8Text
        {
            get { return (string)GetValue(Button8TextProperty); }
            set { SetValue(Button8TextProperty, value); }
        }

        public string Button9Text
        {
            get { return (string)GetValue(Button9TextProperty); }
            set { SetValue(Button9TextProperty, value); }
        }

        #region Commands

        /// <summary>
        /// Commands for the nine buttons are likewise registered without metadata, so each is null
        /// until the host supplies one.
        /// </summary>
        public static readonly DependencyProperty Button1CommandProperty = DependencyProperty.Register("Button1Command", typeof(ICommand), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button2CommandProperty = DependencyProperty.Register("Button2Command", typeof(ICommand), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button3CommandProperty = DependencyProperty.Register("Button3Command", typeof(ICommand), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button4CommandProperty = DependencyProperty.Register("Button4Command", typeof(ICommand), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button5CommandProperty = DependencyProperty.Register("Button5Command", typeof(ICommand), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button6CommandProperty = DependencyProperty.Register("Button6Command", typeof(ICommand), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button7CommandProperty = DependencyProperty.Register("Button7Command", typeof(ICommand), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button8CommandProperty = DependencyProperty.Register("Button8Command", typeof(ICommand), typeof(UserControlGeneral9BoxPopup));
        public static readonly DependencyProperty Button9CommandProperty = DependencyProperty.Register("Button9Command", typeof(ICommand), typeof(UserControlGeneral9BoxPopup));

        public ICommand Button1Command
        {
            get { return (ICommand)this.GetValue(Button1CommandProperty); }
            set { this.SetValue(Button1CommandProperty, value); }
        }

        public ICommand Button2Command
        {
            get { return (ICommand)this.GetValue(Button2CommandProperty); }
            set { this.SetValue(Button2CommandProperty, value); }
        }

        public ICommand Button3Command
        {
            get { return (ICommand)this.GetValue(Button3CommandProperty); }
            set { this.SetValue(Button3CommandProperty, value); }
        }

        public ICommand Button4Command
        {
            get { return (ICommand)this.GetValue(Button4CommandProperty); }
            set { this.SetValue(Button4CommandProperty, value); }
        }

        public ICommand Button5Command
        {
            get { return (ICommand)this.GetValue(Button5CommandProperty); }
            set { this.SetValue(Button5CommandProperty, value); }
        }

        public ICommand Button6Command
        {
            get { return (ICommand)this.GetValue(Button6CommandProperty); }
            set { this.SetValue(Button6CommandProperty, value); }
        }

        public ICommand Button7Command
        {
            get { return (ICommand)this.GetValue(Button7CommandProperty); }
            set { this.SetValue(Button7CommandProperty, value); }
        }

        public ICommand Button8Command
        {
            get { return (ICommand)this.GetValue(Button8CommandProperty); }
            set { this.SetValue(Button8CommandProperty, value); }
        }

        public ICommand Button9Command
        {
            get { return (ICommand)this.GetValue(Button9CommandProperty); }
            set { this.SetValue(Button9CommandProperty, value); }
        }

        #endregion

        /// <summary>
        /// The defaults are written as 100.0 and 3 because WPF requires a default of exactly the
        /// registered type. An int literal on these double properties would make registration throw
        /// when the class is first initialized.
        /// </summary>
        public static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register("ButtonWidth", typeof(double), typeof(UserControlGeneral9BoxPopup), new PropertyMetadata(100.0));
        public static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register("ButtonHeight", typeof(double), typeof(UserControlGeneral9BoxPopup), new PropertyMetadata(100.0));
        /// <summary>
        /// UpTime is read only when the control becomes visible and when a forwarded button event
        /// fires. Changing it during a countdown therefore takes effect at the next of those, not
        /// at once.
        /// </summary>
        public static readonly DependencyProperty UpTimeProperty = DependencyProperty.Register("UpTime", typeof(int), typeof(UserControlGeneral9BoxPopup), new PropertyMetadata(3));

        public double ButtonWidth
        {
            get { return (double)GetValue(ButtonWidthProperty); }
            set { SetValue(ButtonWidthProperty, value); }
        }

        public double ButtonHeight
        {
            get { return (double)GetValue(ButtonHeightProperty); }
            set { SetValue(ButtonHeightProperty, value); }
        }

        public int UpTime
        {
            get { return (int)GetValue(UpTimeProperty); }
            set { SetValue(UpTimeProperty, value); }
        }

        #endregion

        #region Events

        #region Handlers
        /// <summary>
        /// Attaches a countdown reset to the three forwarded events of each of the nine buttons.
        /// With UpTime 3, a click when upTime has ticked down to 1 sets it back to 3, so the popup
        /// stays up three more seconds.
        /// </summary>
        void InitHandlers()
        {
            // Each handler assigns rather than adds, so several of these events firing for one
            // press still leave upTime at exactly UpTime.
            Button1PreviewLeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button2PreviewLeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button3PreviewLeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button4PreviewLeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button5PreviewLeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button6PreviewLeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button7PreviewLeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button8PreviewLeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button9PreviewLeftMouseButtonUp += (s, e) => { upTime = UpTime; };

            Button1LeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button2LeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button3LeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button4LeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button5LeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button6LeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button7LeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button8LeftMouseButtonUp += (s, e) => { upTime = UpTime; };
            Button9LeftMouseButtonUp += (s, e) => { upTime = UpTime; };

            Button1Click += (s, e) => { upTime = UpTime; };
            Button2Click += (s, e) => { upTime = UpTime; };
            Button3Click += (s, e) => { upTime = UpTime; };
            Button4Click += (s, e) => { upTime = UpTime; };
            Button5Click += (s, e) => { upTime = UpTime; };
            Button6Click += (s, e) => { upTime = UpTime; };
            Button7Click += (s, e) => { upTime = UpTime; };
            Button8Click += (s, e) => { upTime = UpTime; };
            Button9Click += (s, e) => { upTime = UpTime; };
        }
        #endregion

        #region Button1

        /// <summary>
        /// Public events that hosts subscribe to; they carry the sender and args of the inner event
        /// unchanged.
        /// </summary>
        public event RoutedEventHandler Button1Click;
        public event MouseButtonEventHandler Button1PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button1LeftMouseButtonUp;

        /// <summary>
        /// Passes the original sender and args through. A host handler that sets Handled on these
        /// args therefore affects the routing of the inner event itself.
        /// </summary>
        private void Button1_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Invoked without a null check. InitHandlers has already subscribed a reset here, and
            // outside code holds no reference to that lambda to remove it, so the delegate is not
            // null.
            Button1PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button1LeftMouseButtonUp(sender, e);
        }

        /// <summary>
        /// The reset from InitHandlers runs first, then host Click handlers in the order they
        /// subscribed.
        /// </summary>
        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            Button1Click(sender, e);
        }

        #endregion

        #region Button2

        /// <summary>
        /// Button 2 mirrors button 1; its three forwarders also rely on the resets from
        /// InitHandlers already being attached.
        /// </summary>
        public event RoutedEventHandler Button2Click;
        public event MouseButtonEventHandler Button2PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button2LeftMouseButtonUp;

        private void Button2_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button2PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button2_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button2LeftMouseButtonUp(sender, e);
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            Button2Click(sender, e);
        }

        #endregion

        #region Button 9
        /// <summary>
        /// The regions from here run roughly from button 9 down to 3, with Click declared first.
        /// Declaration order has no effect on when each forwarder runs.
        /// </summary>
        public event RoutedEventHandler Button9Click;
        public event MouseButtonEventHandler Button9PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button9LeftMouseButtonUp;

        private void Button9_Click(object sender, RoutedEventArgs e)
        {
            Button9Click(sender, e);
        }

        private void Button9_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button9PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button9_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button9LeftMouseButtonUp(sender, e);
        }
        #endregion

        #region Button 8
        /// <summary>
        /// Button 8 events; subscribers find the countdown already reset when their handler runs.
        /// </summary>
        public event RoutedEventHandler Button8Click;
        public event MouseButtonEventHandler Button8PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button8LeftMouseButtonUp;

        private void Button8_Click(object sender, RoutedEventArgs e)
        {
            Button8Click(sender, e);
        }

        private void Button8_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button8PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button8_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button8LeftMouseButtonUp(sender, e);
        }
        #endregion

        #region Button 7
        /// <summary>
        /// Button 7 events. A host may collapse the popup from a Click handler; the timer then
        /// keeps ticking until upTime reaches zero and Stop is called.
        /// </summary>
        public event RoutedEventHandler Button7Click;
        public event MouseButtonEventHandler Button7PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button7LeftMouseButtonUp;

        private void Button7_Click(object sender, RoutedEventArgs e)
        {
            Button7Click(sender, e);
        }

        private void Button7_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button7PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button7_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button7LeftMouseButtonUp(sender, e);
        }
        #endregion

        #region Button 5
        /// <summary>
        /// Button 5 events, declared before button 6; each forwarder raises only its own button's
        /// event.
        /// </summary>
        public event RoutedEventHandler Button5Click;
        public event MouseButtonEventHandler Button5PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button5LeftMouseButtonUp;

        private void Button5_Click(object sender, RoutedEventArgs e)
        {
            Button5Click(sender, e);
        }

        private void Button5_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button5PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button5_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button5LeftMouseButtonUp(sender, e);
        }
        #endregion

        #region Button 6
        public event RoutedEventHandler Button6Click;
        public event MouseButtonEventHandler Button6PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button6LeftMouseButtonUp;

        private void Button6_Click(object sender, RoutedEventArgs e)
        {
            Button6Click(sender, e);
        }

        private void Button6_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button6PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button6_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button6LeftMouseButtonUp(sender, e);
        }
        #endregion

        #region Button 4
        /// <summary>
        /// Button 4 events. WPF raises the tunnelling preview mouse-up before the bubbling
        /// mouse-up, so the preview forwarder runs first.
        /// </summary>
        public event RoutedEventHandler Button4Click;
        public event MouseButtonEventHandler Button4PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button4LeftMouseButtonUp;

        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            Button4Click(sender, e);
        }

        private void Button4_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button4PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button4_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button4LeftMouseButtonUp(sender, e);
        }
        #endregion

        #region Button 3
        /// <summary>
        /// Last of the nine groups, for button 3. Its Click forwarder passes the RoutedEventArgs
        /// through, so Source and Handled are those of the inner event.
        /// </summary>
        public event RoutedEventHandler Button3Click;
        public event MouseButtonEventHandler Button3PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button3LeftMouseButtonUp;

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            Button3Click(sender, e);
        }

        private void Button3_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button3PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button3_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button3LeftMouseButtonUp(sender, e);
        }
        #endregion


        #endregion
    }
}
