/*
 * WPF user control code-behind that only builds the visual tree declared in its XAML; no state or
 * handlers are defined here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for ButtonsMoveZoomGraphGroup.xaml
    /// </summary>
    public partial class ButtonsMoveZoomGraphGroup : UserControl
    {
        #region Constructors
        public ButtonsMoveZoomGraphGroup()
        {
            // Loads the compiled markup, so declared elements exist once construction ends.
            InitializeComponent();
        }
        #endregion  
    }
}
