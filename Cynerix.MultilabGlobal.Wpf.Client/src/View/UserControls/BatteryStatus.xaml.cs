/*
 * Code-behind for a WPF user control that exposes a numeric state of charge and a display name as
 * dependency properties, so its XAML and its parent can bind to them; apart from loading its
 * markup it holds no logic.
 */
#region usings
using System.Windows;
using System.Windows.Controls;
#endregion

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für BatteryStatus.xaml
    /// </summary>
    public partial class BatteryStatus : UserControl
    {
        #region construction
        /// <summary>
        /// Konstruktor 
        /// </summary>
        public BatteryStatus()
        {
            InitializeComponent();
        }
        #endregion

        #region properties
        /// <summary>
        /// State of charge
        /// </summary>
        public double StateOfCharge
        {
            get
            {
                // An unset value reads as 0.0, the default WPF gives a double property registered
                // without metadata, so this unboxing cast does not meet null.
                return (double)GetValue(StateOfChargeProperty);
            }
            set
            {
                SetValue(StateOfChargeProperty, value);
            }
        }
        /// <summary>
        /// State of charge
        /// </summary>
        public static readonly DependencyProperty StateOfChargeProperty = DependencyProperty.Register("StateOfCharge", typeof(double), typeof(BatteryStatus));

        public string DisplayName
        {
            get
            {
                return (string)GetValue(DisplayNameProperty);
            }
            set
            {
                SetValue(DisplayNameProperty, value);
            }
        }

        /// <summary>
        /// The metadata default means the getter returns "Battery" until a name is set or bound.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(string), typeof(BatteryStatus), new PropertyMetadata("Battery"));
        #endregion
    }
}
