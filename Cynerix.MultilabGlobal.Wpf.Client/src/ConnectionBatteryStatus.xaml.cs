/*
 * WPF user control code-behind that loads its XAML layout and exposes one Brush dependency
 * property, so a parent can set or bind the colour used for the no-connection state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for ConnectionBatteryStatus.xaml
    /// </summary>
    public partial class ConnectionBatteryStatus : UserControl
    {
        /// <summary>
        /// Defaults to null and binds two-way unless a binding says otherwise, so changes on this
        /// control flow back to the bound source.
        /// </summary>
        public static readonly DependencyProperty NoLanceConnectionForegroundProperty = DependencyProperty.Register("NoLanceConnectionForeground", typeof(Brush), typeof(ConnectionBatteryStatus), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Brush NoLanceConnectionForeground
        {
            // The cast is safe because the property system only accepts Brush values here.
            get { return (Brush)GetValue(NoLanceConnectionForegroundProperty); }
            set { SetValue(NoLanceConnectionForegroundProperty, value); }
        }

        public ConnectionBatteryStatus()
        {
            InitializeComponent();
        }
    }
}
