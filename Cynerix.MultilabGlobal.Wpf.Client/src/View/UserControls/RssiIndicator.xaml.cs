/*
 * A WPF user control that exposes a bindable signal-strength percentage as a dependency property,
 * so XAML can set or bind it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for RssiIndicator.xaml
    /// </summary>
    public partial class RssiIndicator : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default is 0.0 and changes run no callback.
        /// </summary>
        public static readonly DependencyProperty RssiStrenghtPercentageProperty =
           System.Windows.DependencyProperty.Register("RssiStrenghtPercentage", typeof(double), typeof(RssiIndicator));

        public RssiIndicator()
        {
            InitializeComponent();
        }

        public double RssiStrenghtPercentage
        {
            // XAML bindings call GetValue and SetValue directly and skip this wrapper, so logic
            // added here would not always run.
            get { return (double)GetValue(RssiStrenghtPercentageProperty); }
            set { SetValue(RssiStrenghtPercentageProperty, value); }
        }
    }
}
