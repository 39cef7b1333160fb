/*
 * Code-behind for the about page: the constructor creates a ViewModelAbout and makes it the page's
 * data context, and Page_Loaded sets the application's view title to About.
 */
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for PageAbout.xaml
    /// </summary>
    public partial class PageAbout : Page
    {
        #region Fields
        private ViewModelAbout _viewModel;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PageAbout"/>-Class.
        /// </summary>
        public PageAbout()
        {
            InitializeComponent();
            _viewModel = new ViewModelAbout();
            this.DataContext = _viewModel;

        }
        #endregion

        #region Events
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Guards against a missing application object; in that case the title is left
            // unchanged.
            if (App.Current != null)
            {
                App.Current.ViewTitle = ViewTitle.About;
            }
        }
        #endregion
    }
}
