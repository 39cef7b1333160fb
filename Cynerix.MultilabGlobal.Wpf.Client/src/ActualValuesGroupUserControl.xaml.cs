/*
 * WPF user control code-behind whose only work here is building its XAML-defined layout, adding no
 * state or handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for ActualValuesGroupUserControl.xaml
    /// </summary>
    public partial class ActualValuesGroupUserControl : UserControl
    {   
        public ActualValuesGroupUserControl()
        {
            // Loads the compiled markup; named elements from the XAML are null until this call
            // returns.
            InitializeComponent();
        }                   
    }   
}
