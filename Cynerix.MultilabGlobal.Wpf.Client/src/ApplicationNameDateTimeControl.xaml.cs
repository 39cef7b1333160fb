/*
 * WPF user control code-behind that only builds the visual tree declared in its XAML, with no
 * properties or event logic here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for ApplicationNameDateTimeControl.xaml
    /// </summary>
    public partial class ApplicationNameDateTimeControl : UserControl
    {        
        public ApplicationNameDateTimeControl()
        {            
            // Must run first in the constructor so the markup's elements exist before anything
            // touches them.
            InitializeComponent();           
        }   
    }
}
