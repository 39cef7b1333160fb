/*
 * Code-behind for a user control whose look comes wholly from its XAML; the constructor only loads
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class LightOrange : UserControl
    {
        public LightOrange()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
