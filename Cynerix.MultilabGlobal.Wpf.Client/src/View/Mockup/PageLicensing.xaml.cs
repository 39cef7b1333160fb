namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Localization;
    using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

    /// <summary>
    /// Interaction logic for PageLicensing.xaml
    /// </summary>
    public partial class PageLicensing
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PageLicensing"/> class.
        /// </summary>
        public PageLicensing()
        {
            this.InitializeComponent();

            // The title is looked up through the localization key "License" so it follows the
            // current language.
            App.Current.SetViewTitle(LocalizationManager.GetTranslatedText(@"License"));

            var viewModel = new ViewModelLicensing();
            DataContext = viewModel;
        }

        /// <summary>
        /// The button back system tools_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ButtonBackSystemTools_Click(object sender, RoutedEventArgs e)
        {
            // This page holds no editable state, so it returns to the system tools without any
            // prompt.
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSystemTools.xaml"));
        }
    }
}
