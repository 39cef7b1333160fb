namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// UserControl to display the measuring station choice relevant info.
    /// </summary>
    public partial class StationChoice : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public StationChoice()
        {
            // Loads the XAML layout; the control has no logic of its own.
            InitializeComponent();
        }
    }
}
