namespace Cynerix.iM2.Level2.WPF.Views.Telegrams
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TelegramsListView.xaml.
    /// </summary>
    public partial class TelegramsListView : UserControl
    {
        public TelegramsListView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A double-click on an entry edits the telegram selected in the view model.
        /// </summary>
        private void ListBoxItemMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as TelegramsListViewModel;
            if (viewModel != null && viewModel.EditCommand.CanExecute(null))
            {
                viewModel.EditCommand.Execute(null);
            }
        }
    }
}
