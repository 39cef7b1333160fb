/*
 * A dialog for saving a settings version, either under its current set name or under a new name,
 * with a comment. OK or Cancel sets the dialog result. When the dialog serves an import, the
 * new-name box receives its suggestion list the first time the new-set option is checked.
 */
using System.Windows;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaction logic for WindowSaveSettingsVersion.xaml
    /// </summary>
    public partial class WindowSaveSettingsVersion : WindowBase
    {
        /// <summary>
        /// The name to restore when the user switches back to the current-set option.
        /// </summary>
        private string currentSetName;
        /// <summary>
        /// When false, the new-name suggestions have not been loaded yet. It starts false only when
        /// the dialog is used for an import.
        /// </summary>
        private bool _isRefreshed = true;
        public ViewModelSaveSettingsVersion ViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// The view model is created before InitializeComponent, so a Checked handler raised while
        /// the XAML loads already finds it set.
        /// </summary>
        public WindowSaveSettingsVersion(SettingsVersion settingsVersion, bool useForImportSet = false)
        {
            ViewModel = new ViewModelSaveSettingsVersion(settingsVersion);
            ViewModel.UseForImportSet = useForImportSet;
            currentSetName = settingsVersion.Name;
            InitializeComponent();
            DataContext = ViewModel;
            _isRefreshed = !useForImportSet;
        }

        public WindowSaveSettingsVersion(SettingsVersion settingsVersion, string importedFileApplicationVersion, bool useForImportSet = false)
        {
            ViewModel = new ViewModelSaveSettingsVersion(settingsVersion, importedFileApplicationVersion);
            ViewModel.UseForImportSet = useForImportSet;
            // The name is read from the view model's model, which is built with the imported
            // file's application version, not from the argument.
            currentSetName = ViewModel.Model.Name;
            InitializeComponent();
            DataContext = ViewModel;
            _isRefreshed = !useForImportSet;
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // The comment is copied from the text box only on save; cancelling leaves the model's
            // comment unchanged.
            ViewModel.Model.Comment = tbComment.Text;
            this.DialogResult = true;
            this.Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void newSetRadio_Checked(object sender, RoutedEventArgs e)
        {
            NewNameBox.Focus();
            // Suggestions are assigned once. Later checks only move the focus.
            if(!_isRefreshed)
            {
                NewNameBox.SuggestedItemsSource = ViewModel.CurrentSets;
                _isRefreshed = true;
            }
        }

        private void currentSetRadio_Checked(object sender, RoutedEventArgs e)
        {
            if(ViewModel != null)
                ViewModel.Model.Name = currentSetName;
        }
    }
}
