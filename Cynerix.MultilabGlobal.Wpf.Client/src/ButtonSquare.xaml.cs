/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for ButtonSquare.xaml
    /// </summary>
    public partial class ButtonSquare : UserControl
    {
        public ButtonSquare()
        {
            // Creates the elements declared in the markup.
            InitializeComponent();
        }
    }
}
