/*
 * Code-behind for the ValuesSmall user control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class ValuesSmall : UserControl
    {
        public ValuesSmall()
        {
            InitializeComponent();
        }
    }
}
