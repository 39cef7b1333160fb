/*
 * WPF user control code-behind that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class LightBlue : UserControl
    {
        public LightBlue()
        {
            InitializeComponent();
        }
    }
}
