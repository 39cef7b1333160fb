namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PhysicalOptionView.xaml.
    /// </summary>
    public partial class PhysicalOptionView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalOptionView"/> class.
        /// </summary>
        public PhysicalOptionView()
        {
            // Builds the empty grid declared in the XAML; the view shows nothing beyond what that
            // markup defines.
            this.InitializeComponent();
        }
    }
}
