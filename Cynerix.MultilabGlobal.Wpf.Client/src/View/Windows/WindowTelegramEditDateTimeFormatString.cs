/*
 * Dialog for editing a date-time format string that belongs to a given text box. The view model
 * receives that text box and a title. Picking a standard format from the combo box writes its
 * string straight into the text box, and the view model's Closed event sets the dialog result.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows {
    /// <summary>
    /// Interaction logic for WindowTelegramEditDateTimeFormatString.xaml
    /// </summary>
    public partial class WindowTelegramEditDateTimeFormatString : Cynerix.MultilabGlobal.Wpf.Client.View.Base.WindowBase {
        #region Fields

        private int _numberOfValidationErrors = 0;

        #endregion

        #region Ctor

        public WindowTelegramEditDateTimeFormatString() {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML is initialized before the view model
        /// is built.
        /// </summary>
        public WindowTelegramEditDateTimeFormatString(string title, System.Windows.Controls.TextBox textBox) : this() {
            this.ViewModel = new ViewModel.ViewModelTelegramEditDateTimeFormatString(textBox);
            this.ViewModel.ViewTitle = title;
            this.ViewModel.TextBox = textBox;
            this.DataContext = this.ViewModel;

            this.ViewModel.Closed += (r) => {
                // Closes the dialog with the view model's result unless a result is already set.
                if(!this.DialogResult.HasValue) this.DialogResult = r; //zodat de passe button de result kan zetten
            };
        }

        #endregion

        #region Properties

        private Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelTelegramEditDateTimeFormatString ViewModel { get; set; }

        #endregion

        #region CommandExecution

        private void Validation_Error(object sender, System.Windows.Controls.ValidationErrorEventArgs e) {
            if(e.Action == System.Windows.Controls.ValidationErrorEventAction.Added) _numberOfValidationErrors++; else _numberOfValidationErrors--;
            this.ViewModel.HasValidationErrors = (_numberOfValidationErrors > 0);
        }

        #endregion

        private void ComboBoxStandardFormats_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // The selected item must be a DateTimeFormatWrapper; the text box is changed directly
            // rather than through the view model.
            this.ViewModel.TextBox.Text = ((Classes.Wrapper.DateTimeFormatWrapper) ((System.Windows.Controls.ComboBox) sender).SelectedItem).DateTimeFormatString;
        }

    }
}
