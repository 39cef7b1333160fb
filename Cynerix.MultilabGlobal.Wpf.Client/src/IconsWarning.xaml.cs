/*
 * WPF user control code-behind that only builds the visual tree from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for IconsWarning.xaml
    /// </summary>
    public partial class IconsWarning : UserControl
    {
        public IconsWarning()
        {
            InitializeComponent();
        }
    }
}
