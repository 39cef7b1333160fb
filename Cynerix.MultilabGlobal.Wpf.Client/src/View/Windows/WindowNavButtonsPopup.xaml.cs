/*
 * Shows a window of up to nine buttons and closes it by itself after a countdown of whole seconds
 * in which no button is used. Each button's text, command and shared size come from dependency
 * properties, and setting the window as its own DataContext lets bindings with no other source
 * read them. A one-second DispatcherTimer lowers the private counter upTime, and reaching zero
 * hides and closes the window. Becoming visible, and every click, preview mouse-up or mouse-up on
 * any button, sets the counter back to UpTime. The private handlers re-raise each button event to
 * the public events, where InitHandlers has already added the counter reset.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    public partial class WindowNavButtonsPopup
    {
        /// <summary>
        /// Drives the auto-close countdown and ticks on the window's dispatcher thread, so Tick and
        /// the button handlers never touch upTime at the same time.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Seconds left before the window closes; UpTime overwrites this value each time the window
        /// becomes visible or a button is used.
        /// </summary>
        int upTime = 3;

        public WindowNavButtonsPopup()
        {
            this.InitializeComponent();
            // Must run before any button event can arrive: it gives all 27 public button events a
            // subscriber, and the forwarding methods below call them with no null check.
            this.InitHandlers();

            // Each tick takes one second off the counter; the timer is only started once the
            // window becomes visible.
            this.dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // An enabled DispatcherTimer stays referenced by its dispatcher, so stopping it here
            // ends the countdown when the window is closed in some other way, instead of letting
            // it keep ticking against a closed window.
            this.Closed += (s, e) => { this.dispatcherTimer.Stop(); };
            // One tick per second makes upTime a count of whole seconds.
            this.dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            // IsVisibleChanged also fires when the window is hidden, including the hide in
            // dispatcherTimer_Tick, so the check below restarts the countdown only on becoming
            // visible.
            this.IsVisibleChanged += (s, e) => 
            { 
                if (this.Visibility == Visibility.Visible) 
                { 
                    // Reads UpTime at the moment of showing, so a value set on the property before
                    // Show decides the first countdown.
                    this.upTime = UpTime; 
                    this.dispatcherTimer.Start(); 
                } 
            };

            // With the window as its own DataContext, the ButtonNText, ButtonNCommand, ButtonWidth
            // and ButtonHeight values can be bound without naming a source.
            this.DataContext = this;
        }

        /// <summary>
        /// Counts down one second per tick and closes the window on the tick that brings the
        /// counter to zero. Example with UpTime 3: ticks at 1, 2 and 3 seconds leave 2, 1 and 0, so
        /// the window closes at 3 seconds. A click at 2.5 seconds sets the counter back to 3, the
        /// ticks at 3, 4 and 5 seconds leave 2, 1 and 0, and the window closes at 5 seconds.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            this.upTime--;
            // Only an exact match with zero stops the timer and closes the window.
            if (this.upTime == 0)
            {
                // Stopping first means no further tick runs while the window is closing.
                this.dispatcherTimer.Stop();
                // Hiding raises IsVisibleChanged, but that handler acts only on Visible, so the
                // countdown does not restart.
                this.Visibility = Visibility.Hidden;
                this.Close();
            }
        }

        #region dependency properties

        /// <summary>
        /// Caption for the first button; the default is null, like the other eight text properties.
        /// As dependency properties they can be set from markup, bindings or code, and a change
        /// reaches bound controls.
        /// </summary>
        public static readonly DependencyProperty Button1TextProperty = DependencyProperty.Register("Button1Text", typeof(string), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public string Button1Text
        {
            get { return (string)GetValue(Button1TextProperty); }
            set { SetValue(Button1TextProperty, value); }
        }
        public static readonly DependencyProperty Button2TextProperty = DependencyProperty.Register("Button2Text", typeof(string), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public string Button2Text
        {
            get { return (string)GetValue(Button2TextProperty); }
            set { SetValue(Button2TextProperty, value); }
        }
        public static readonly DependencyProperty Button3TextProperty = DependencyProperty.Register("Button3Text", typeof(string), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public string Button3Text
        {
            get { return (string)GetValue(Button3TextProperty); }
            set { SetValue(Button3TextProperty, value); }
        }
        public static readonly DependencyProperty Button4TextProperty = DependencyProperty.Register("Button4Text", typeof(string), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public string Button4Text
        {
            get { return (string)GetValue(Button4TextProperty); }
            set { SetValue(Button4TextProperty, value); }
        }
        public static readonly DependencyProperty Button5TextProperty = DependencyProperty.Register("Button5Text", typeof(string), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public string Button5Text
        {
            get { return (string)GetValue(Button5TextProperty); }
            set { SetValue(Button5TextProperty, value); }
        }
        public static readonly DependencyProperty Button6TextProperty = DependencyProperty.Register("Button6Text", typeof(string), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public string Button6Text
        {
            get { return (string)GetValue(Button6TextProperty); }
            set { SetValue(Button6TextProperty, value); }
        }
        public static readonly DependencyProperty Button7TextProperty = DependencyProperty.Register("Button7Text", typeof(string), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public string Button7Text
        {
            get { return (string)GetValue(Button7TextProperty); }
            set { SetValue(Button7TextProperty, value); }
        }
        public static readonly DependencyProperty Button8TextProperty = DependencyProperty.Register("Button8Text", typeof(string), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public string Button8Text
        {
            get { return (string)GetValue(Button8TextProperty); }
            set { SetValue(Button8TextProperty, value); }
        }
        public static readonly DependencyProperty Button9TextProperty = DependencyProperty.Register("Button9Text", typeof(string), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public string Button9Text
        {
            get { return (string)GetValue(Button9TextProperty); }
            set { SetValue(Button9TextProperty, value); }
        }

        /// <summary>
        /// Command for the first button; the default is null, like the other eight command
        /// properties. These commands are separate from the ButtonNClick events, which reset the
        /// countdown whatever command is set.
        /// </summary>
        public static readonly DependencyProperty Button1CommandProperty = DependencyProperty.Register("Button1Command", typeof(ICommand), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public ICommand Button1Command
        {
            get { return (ICommand)GetValue(Button1CommandProperty); }
            set { SetValue(Button1CommandProperty, value); }
        }
        public static readonly DependencyProperty Button2CommandProperty = DependencyProperty.Register("Button2Command", typeof(ICommand), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public ICommand Button2Command
        {
            get { return (ICommand)GetValue(Button2CommandProperty); }
            set { SetValue(Button2CommandProperty, value); }
        }
        public static readonly DependencyProperty Button3CommandProperty = DependencyProperty.Register("Button3Command", typeof(ICommand), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public ICommand Button3Command
        {
            get { return (ICommand)GetValue(Button3CommandProperty); }
            set { SetValue(Button3CommandProperty, value); }
        }
        public static readonly DependencyProperty Button4CommandProperty = DependencyProperty.Register("Button4Command", typeof(ICommand), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public ICommand Button4Command
        {
            get { return (ICommand)GetValue(Button4CommandProperty); }
            set { SetValue(Button4CommandProperty, value); }
        }
        public static readonly DependencyProperty Button5CommandProperty = DependencyProperty.Register("Button5Command", typeof(ICommand), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public ICommand Button5Command
        {
            get { return (ICommand)GetValue(Button5CommandProperty); }
            set { SetValue(Button5CommandProperty, value); }
        }
        public static readonly DependencyProperty Button6CommandProperty = DependencyProperty.Register("Button6Command", typeof(ICommand), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public ICommand Button6Command
        {
            get { return (ICommand)GetValue(Button6CommandProperty); }
            set { SetValue(Button6CommandProperty, value); }
        }
        public static readonly DependencyProperty Button7CommandProperty = DependencyProperty.Register("Button7Command", typeof(ICommand), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public ICommand Button7Command
        {
            get { return (ICommand)GetValue(Button7CommandProperty); }
            set { SetValue(Button7CommandProperty, value); }
        }
        public static readonly DependencyProperty Button8CommandProperty = DependencyProperty.Register("Button8Command", typeof(ICommand), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public ICommand Button8Command
        {
            get { return (ICommand)GetValue(Button8CommandProperty); }
            set { SetValue(Button8CommandProperty, value); }
        }
        public static readonly DependencyProperty Button9CommandProperty = DependencyProperty.Register("Button9Command", typeof(ICommand), typeof(WindowNavButtonsPopup), new PropertyMetadata(null));
        public ICommand Button9Command
        {
            get { return (ICommand)GetValue(Button9CommandProperty); }
            set { SetValue(Button9CommandProperty, value); }
        }

        /// <summary>
        /// The default must be written as 100.0: a dependency property of type double needs a
        /// double default, and registration rejects an int such as 100.
        /// </summary>
        public static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register("ButtonWidth", typeof(double), typeof(WindowNavButtonsPopup), new PropertyMetadata(100.0));
        public double ButtonWidth
        {
            get { return (double)GetValue(ButtonWidthProperty); }
            set { SetValue(ButtonWidthProperty, value); }
        }

        /// <summary>
        /// Shared height for the buttons; as with ButtonWidth, the default has to be a double
        /// literal.
        /// </summary>
        public static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register("ButtonHeight", typeof(double), typeof(WindowNavButtonsPopup), new PropertyMetadata(100.0));
        public double ButtonHeight
        {
            get { return (double)GetValue(ButtonHeightProperty); }
            set { SetValue(ButtonHeightProperty, value); }
        }

        /// <summary>
        /// Length of the countdown in seconds, default 3; the default must be an int literal to
        /// match the registered type.
        /// </summary>
        public static readonly DependencyProperty UpTimeProperty = DependencyProperty.Register("UpTime", typeof(int), typeof(WindowNavButtonsPopup), new PropertyMetadata(3));
        /// <summary>
        /// Read only when the window becomes visible and when a button is used, so a change during
        /// a countdown takes effect at the next reset, not at once.
        /// </summary>
        public int UpTime
        {
            get { return (int)GetValue(UpTimeProperty); }
            set { SetValue(UpTimeProperty, value); }
        }

        #endregion

        #region mouse event handler

        /// <summary>
        /// Each button has three public events, Click, PreviewLeftMouseButtonUp and
        /// LeftMouseButtonUp. Callers can add their own handlers, and these run after the countdown
        /// reset that InitHandlers added first.
        /// </summary>
        public event RoutedEventHandler Button1Click;
        public event MouseButtonEventHandler Button1PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button1LeftMouseButtonUp;

        public event RoutedEventHandler Button2Click;
        public event MouseButtonEventHandler Button2PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button2LeftMouseButtonUp;

        public event RoutedEventHandler Button3Click;
        public event MouseButtonEventHandler Button3PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button3LeftMouseButtonUp;

        public event RoutedEventHandler Button4Click;
        public event MouseButtonEventHandler Button4PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button4LeftMouseButtonUp;

        public event RoutedEventHandler Button5Click;
        public event MouseButtonEventHandler Button5PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button5LeftMouseButtonUp;

        public event RoutedEventHandler Button6Click;
        public event MouseButtonEventHandler Button6PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button6LeftMouseButtonUp;

        public event RoutedEventHandler Button7Click;
        public event MouseButtonEventHandler Button7PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button7LeftMouseButtonUp;

        public event RoutedEventHandler Button8Click;
        public event MouseButtonEventHandler Button8PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button8LeftMouseButtonUp;

        public event RoutedEventHandler Button9Click;
        public event MouseButtonEventHandler Button9PreviewLeftMouseButtonUp;
        public event MouseButtonEventHandler Button9LeftMouseButtonUp;


        /// <summary>
        /// Passes the button's own sender and event args on to Button1PreviewLeftMouseButtonUp, so
        /// subscribers see the real button and can mark the event handled. Like every forwarding
        /// method here, it relies on InitHandlers having added a handler, because the event is
        /// invoked with no null check.
        /// </summary>
        private void Button1_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button1PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button1LeftMouseButtonUp(sender, e);
        }

        /// <summary>
        /// Click is a RoutedEventHandler, unlike the two mouse-up events, so it also runs when the
        /// button is pressed by keyboard and still resets the countdown.
        /// </summary>
        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            this.Button1Click(sender, e);
        }

        private void Button2_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button2PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button2_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button2LeftMouseButtonUp(sender, e);
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            this.Button2Click(sender, e);
        }

        /// <summary>
        /// The forwarding methods for buttons 3 to 9 follow the same pattern as buttons 1 and 2,
        /// each tied to its own button's three events.
        /// </summary>
        private void Button9_Click(object sender, RoutedEventArgs e)
        {
            this.Button9Click(sender, e);
        }

        private void Button9_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button9PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button9_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button9LeftMouseButtonUp(sender, e);
        }

        private void Button8_Click(object sender, RoutedEventArgs e)
        {
            this.Button8Click(sender, e);
        }

        private void Button8_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button8PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button8_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button8LeftMouseButtonUp(sender, e);
        }

        private void Button7_Click(object sender, RoutedEventArgs e)
        {
            this.Button7Click(sender, e);
        }

        private void Button7_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button7PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button7_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button7LeftMouseButtonUp(sender, e);
        }

        private void Button5_Click(object sender, RoutedEventArgs e)
        {
            this.Button5Click(sender, e);
        }

        private void Button5_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button5PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button5_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button5LeftMouseButtonUp(sender, e);
        }

        private void Button6_Click(object sender, RoutedEventArgs e)
        {
            this.Button6Click(sender, e);
        }

        private void Button6_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button6PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button6_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button6LeftMouseButtonUp(sender, e);
        }

        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            this.Button4Click(sender, e);
        }

        private void Button4_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button4PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button4_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button4LeftMouseButtonUp(sender, e);
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            this.Button3Click(sender, e);
        }

        private void Button3_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button3PreviewLeftMouseButtonUp(sender, e);
        }

        private void Button3_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Button3LeftMouseButtonUp(sender, e);
        }

        #endregion

        /// <summary>
        /// Adds the same reset to every button event: 9 buttons with 3 events each gives 27
        /// handlers. Any press of any button restarts the full UpTime countdown, so the window
        /// stays open while the user is using it.
        /// </summary>
        private void InitHandlers()
        {
            // Preview mouse-up tunnels down before the button handles the release, so the
            // countdown is reset even if the button or a caller marks the bubbling mouse-up as
            // handled.
            this.Button1PreviewLeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button2PreviewLeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button3PreviewLeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button4PreviewLeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button5PreviewLeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button6PreviewLeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button7PreviewLeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button8PreviewLeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button9PreviewLeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };

            // Mouse-up bubbles, and a Button usually marks it handled while it turns the release
            // into a click, so this reset may not run. The preview and Click resets still cover
            // that press.
            this.Button1LeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button2LeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button3LeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button4LeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button5LeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button6LeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button7LeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button8LeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };
            this.Button9LeftMouseButtonUp += (s, e) => { this.upTime = UpTime; };

            // Click resets the countdown for presses that do not come from the mouse, such as
            // keyboard activation, which raise neither mouse-up event.
            this.Button1Click += (s, e) => { this.upTime = UpTime; };
            this.Button2Click += (s, e) => { this.upTime = UpTime; };
            this.Button3Click += (s, e) => { this.upTime = UpTime; };
            this.Button4Click += (s, e) => { this.upTime = UpTime; };
            this.Button5Click += (s, e) => { this.upTime = UpTime; };
            this.Button6Click += (s, e) => { this.upTime = UpTime; };
            this.Button7Click += (s, e) => { this.upTime = UpTime; };
            this.Button8Click += (s, e) => { this.upTime = UpTime; };
            this.Button9Click += (s, e) => { this.upTime = UpTime; };
        }
    }
}
