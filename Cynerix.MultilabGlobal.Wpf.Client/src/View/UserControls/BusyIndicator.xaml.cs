/*
 * Code-behind for a busy indicator user control that lets its users supply two brushes through
 * dependency properties: one for the marker on the outer ring and one for the inner elements. The
 * constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for BusyIndicator.xaml
    /// </summary>
    public partial class BusyIndicator : UserControl
    {
        #region public properties
        /// <summary>
        /// Eigenschaften der Markierung am äußeren Ring
        /// </summary>
        public SolidColorBrush MarkerColor
        {
            get
            {
                // Returns null until a brush is set or bound, because the property is registered
                // with a null default.
                return (SolidColorBrush)GetValue(MarkerColorProperty);
            }
            set
            {
                SetValue(MarkerColorProperty, value);
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// Eigenschaften innere Elemente
        /// </summary>
        public SolidColorBrush ElementColor
        {
            get
            {
                return (SolidColorBrush)GetValue(ElementColorProperty);
            }
            set
            {
                SetValue(ElementColorProperty, value);
            }
        }
        #endregion

        #region public depend prop
        /// <summary>
        /// Both brush properties default to null and bind two-way by default, so a binding on them
        /// writes changes back to its source even without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty MarkerColorProperty = DependencyProperty.Register("MarkerColor", typeof(SolidColorBrush), typeof(BusyIndicator), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ElementColorProperty = DependencyProperty.Register("ElementColor", typeof(SolidColorBrush), typeof(BusyIndicator), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        #endregion

        #region construction
        public BusyIndicator()
        {
            InitializeComponent();
        }
        #endregion
    }
}
