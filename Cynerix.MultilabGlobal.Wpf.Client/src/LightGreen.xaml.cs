/*
 * Code-behind for a user control with no behavior of its own; everything it shows comes from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class LightGreen : UserControl
    {
        public LightGreen()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
