/*
 * Code-behind for a user control with no logic of its own; its content and layout are defined in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class MeasurementDateTimeControl : UserControl
    {
        public MeasurementDateTimeControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
