/*
 * Code-behind for a list control that runs the data context's edit command when a list item is
 * double-clicked.
 */
namespace Cynerix.iM2.Level2.WPF.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BindingsListView.xaml
    /// </summary>
    public partial class BindingsListView : UserControl
    {
        public BindingsListView()
        {
            this.InitializeComponent();
        }

        private void ListBoxItemMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // The as-cast gives null if DataContext is unset or another type, and the handler then
            // does nothing.
            var viewModel = this.DataContext as BindingsListViewModel;
            if (viewModel != null)
            {
                // A double-click while the command reports it cannot execute is ignored.
                if (viewModel.EditCommand.CanExecute(null))
                {
                    viewModel.EditCommand.Execute(null);
                }
            }
        }
    }
}
