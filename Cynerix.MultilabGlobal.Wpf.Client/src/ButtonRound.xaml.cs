/*
 * WPF user control code-behind that only builds its XAML-declared visual tree.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class ButtonRound : UserControl
    {
        public ButtonRound()
        {
            InitializeComponent();
        }        
    }
}
