/*
 * Code-behind for a WPF user control with no logic of its own; the constructor only loads its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class LanceConnectionStatus : UserControl
    {
        public LanceConnectionStatus()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
