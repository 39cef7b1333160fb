/*
 * WPF user control code-behind that loads its XAML and exposes two dependency properties, a double
 * value and an int precision, which a parent can set or bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for MeasurementActualValueAx1.xaml
    /// </summary>
    public partial class MeasurementActualValueAx1 : UserControl
    {
        /// <summary>
        /// The default must be a double literal; an int 0 would not match the registered double
        /// type and registration would throw.
        /// </summary>
        public static readonly DependencyProperty MeasurementValueProperty = DependencyProperty.Register("MeasurementValue", typeof(double), typeof(MeasurementActualValueAx1), new PropertyMetadata(0.0d));
        public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register("Precision", typeof(int), typeof(MeasurementActualValueAx1), new PropertyMetadata(0));

        /// <summary>
        /// Bindings and XAML setters reach the property system directly, bypassing this wrapper, so
        /// any logic added to it would not run for them.
        /// </summary>
        public double MeasurementValue
        {
            get => (double)GetValue(MeasurementValueProperty);
            set => SetValue(MeasurementValueProperty, value);
        }

        public int Precision
        {
            get => (int)GetValue(PrecisionProperty);
            set => SetValue(PrecisionProperty, value);
        }

        public MeasurementActualValueAx1()
        {
            InitializeComponent();
        }
    }
}
