/*
 * A window whose constructor only loads its XAML-defined content and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    public partial class StyledControlsLibrary : Window
    {
        public StyledControlsLibrary()
        {
            InitializeComponent();
        }  
    }
}
