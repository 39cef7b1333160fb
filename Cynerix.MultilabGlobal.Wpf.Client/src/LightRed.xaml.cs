using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// display a light alarm on meter page (control).
    /// </summary>
    public partial class LightRed : UserControl
    {
        /// <summary>
        /// Initializes the control.
        /// </summary>
        public LightRed()
        {
            // Required to initialize variables
            InitializeComponent();
        } // end LightRed()
    } // end LightRed
}
