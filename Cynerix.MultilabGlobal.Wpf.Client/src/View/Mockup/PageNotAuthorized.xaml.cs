namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    using System.Windows.Controls;

    /// <summary>
    /// Description for PageNotAuthorized.
    /// </summary>
    public partial class PageNotAuthorized : Page
    {
        /// <summary>
        /// Initializes a new instance of the PageNotAuthorized class.
        /// </summary>
        public PageNotAuthorized()
        {
            // This page has no logic. Its content comes entirely from the XAML.
            this.InitializeComponent();
        }
    }
}
