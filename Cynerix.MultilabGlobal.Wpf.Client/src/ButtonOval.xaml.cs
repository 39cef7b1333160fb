using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for ButtonOval.xaml
    /// </summary>
    public partial class ButtonOval : UserControl
    {
        /// <summary>
        /// Only loads the layout, an empty Grid, with no properties of its own.
        /// </summary>
        public ButtonOval()
        {
            InitializeComponent();
        }
    }
}
