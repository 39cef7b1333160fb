/*
 * Dialog for entering an instrument name, backed by a view model built from the given name. The
 * view model's Closed event sets the dialog result, and a running count of binding validation
 * errors tells the view model whether the input is valid.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows {
    /// <summary>
    /// Interaction logic for WindowInstrumentName.xaml
    /// </summary>
    public partial class WindowInstrumentName : Cynerix.MultilabGlobal.Wpf.Client.View.Base.WindowBase {
        #region Fields

        private ViewModel.ViewModelInstrumentName _viewModel;
        private int _numberOfValidationErrors = 0;

        #endregion

        #region Ctor

        public WindowInstrumentName() {
        }

        public WindowInstrumentName(string instrumentName) {
            InitializeComponent();

            this.ViewModel = new ViewModel.ViewModelInstrumentName(instrumentName);
            this.DataContext = this.ViewModel;

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            ((ViewModel.ViewModelInstrumentName)this.DataContext).Closed += (r) => {
                // Setting DialogResult closes a window shown with ShowDialog; a result already set
                // elsewhere is kept.
                if(!this.DialogResult.HasValue) this.DialogResult = r; //zodat de passe button de result kan zetten
            };
        }

        #endregion

        #region Properties

        public Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelInstrumentName ViewModel {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        #endregion

        #region CommandExecution

        private void Validation_Error(object sender, System.Windows.Controls.ValidationErrorEventArgs e) {
            // Example: two errors added and then one removed leaves the count at 1, so
            // HasValidationErrors stays true.
            if(e.Action == System.Windows.Controls.ValidationErrorEventAction.Added) _numberOfValidationErrors++; else _numberOfValidationErrors--;
            this.ViewModel.HasValidationErrors = (_numberOfValidationErrors > 0);
        }

        #endregion
    }
}
