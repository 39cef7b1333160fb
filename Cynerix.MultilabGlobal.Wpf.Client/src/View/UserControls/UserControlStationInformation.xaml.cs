/*
 * Code-behind for a station tab whose look follows IsActive: assigning the property switches
 * MainButton's visual state and swaps both label styles between active and inactive resources.
 * Clicking MainButton does not change IsActive itself. Instead it raises the bubbling Activated
 * event, so a parent can decide which station is active and set the property. A measurement view
 * model for connection status can also be bound in, two-way by default.
 */
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlStationInformation.xaml
    /// </summary>
    public partial class UserControlStationInformation : UserControl
    {
        /// <summary>
        /// The metadata registers no change callback, so the style switch lives in the CLR setter
        /// below.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(UserControlStationInformation),
                                        new PropertyMetadata(false));

        [System.ComponentModel.Bindable(true)]
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set
            {
                SetValue(IsActiveProperty, value);
                // Runs after SetValue on every assignment, including one with an unchanged value,
                // and then reapplies the state and styles.
                ActiveChanged(value);
            }
        }

        /// <summary>
        /// Bubbles up the element tree, so any ancestor can handle activation of any station tab it
        /// contains.
        /// </summary>
        public static readonly RoutedEvent ActivatedEvent = EventManager.RegisterRoutedEvent("Activated",
                                                                                             RoutingStrategy.Bubble,
                                                                                             typeof(
                                                                                                 RoutedEventHandler),
                                                                                             typeof(
                                                                                                 UserControlStationInformation
                                                                                                 ));

        [System.ComponentModel.Bindable(true)]
        public event RoutedEventHandler Activated
        {
            add { AddHandler(ActivatedEvent, value); }
            remove { RemoveHandler(ActivatedEvent, value); }
        }

        /// <summary>
        /// Two-way by default, so a binding in markup without an explicit Mode writes changes back
        /// to its source.
        /// </summary>
        public static readonly DependencyProperty DataContextForConnectionStatusProperty =
            DependencyProperty.Register("DataContextForConnectionStatus", typeof(ViewModelMeasurement),
                                        typeof(UserControlStationInformation), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        [System.ComponentModel.Bindable(true)]
        public ViewModelMeasurement DataContextForConnectionStatus
        {
            get { return (ViewModelMeasurement)GetValue(DataContextForConnectionStatusProperty); }
            set { SetValue(DataContextForConnectionStatusProperty, value); }
        }

        public UserControlStationInformation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The state names must match visual states in MainButton's template, or the switch has no
        /// effect. FindResource searches this control, its ancestors and the application resources,
        /// and throws if a style key is missing.
        /// </summary>
        private void ActiveChanged(bool newvalue)
        {
            if (newvalue)
            {
                VisualStateManager.GoToState(MainButton, "Selected", true);
                LabelName.Style = (Style)FindResource("TabActiveStation");
                LabelInput.Style = (Style)FindResource("TabActiveInputLabel");
            }
            else
            {
                VisualStateManager.GoToState(MainButton, "NotSelected", true);
                LabelName.Style = (Style)FindResource("TabInactiveStation");
                LabelInput.Style = (Style)FindResource("TabInactiveInputLabel");
            }
        }

        private void MainButton_OnClick(object sender, RoutedEventArgs e)
        {
            // RaiseEvent makes this control the source, so handlers up the tree can tell which
            // station was clicked.
            RaiseEvent(new RoutedEventArgs(ActivatedEvent));
        }
    }
}
