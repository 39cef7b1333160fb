/*
 * Shows the preview and diagnostic features page: it sets the window title, creates a
 * ViewModelPreviewFeatures, binds it as DataContext and then initializes it; the back button
 * returns to the system tools page.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Localization;
    using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

    /// <summary>
    /// Interaction logic for PagePreviewFeatures.xaml
    /// </summary>
    public partial class PagePreviewFeatures
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PagePreviewFeatures"/> class.
        /// </summary>
        public PagePreviewFeatures()
        {
            this.InitializeComponent();

            App.Current.SetViewTitle("Preview & diagnostic features");

            var viewModel = new ViewModelPreviewFeatures();
            this.DataContext = viewModel;

            // Initialize runs after the view model has become the DataContext.
            viewModel.Initialize();

        }

        private void ButtonBackSystemTools_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSystemTools.xaml"));
        }
    }
}
