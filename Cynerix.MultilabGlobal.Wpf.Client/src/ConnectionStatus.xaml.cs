/*
 * Code-behind for a WPF user control that only loads its XAML-declared layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for BatteryStatus.xaml
    /// </summary>
    public partial class ConnectionStatus : UserControl
    {
        public ConnectionStatus()
        {
            InitializeComponent();
        }
    }
}
