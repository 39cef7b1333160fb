namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PhysicalsListView.xaml.
    /// </summary>
    public partial class PhysicalsListView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalsListView"/> class.
        /// </summary>
        public PhysicalsListView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Wired to every ListBoxItem through the style's EventSetter, so only double-clicks on an
        /// entry reach here, not clicks on empty list space.
        /// </summary>
        private void ListBoxItemMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as PhysicalsListViewModel;

            // Does nothing when the data context is not a PhysicalsListViewModel.
            if (viewModel != null)
            {
                var editCommand = viewModel.EditCommand;

                // Checked first so a double-click cannot open an entry while editing is not
                // allowed.
                if (editCommand.CanExecute(null))
                {
                    editCommand.Execute(null);
                }
            }
        }
    }
}
