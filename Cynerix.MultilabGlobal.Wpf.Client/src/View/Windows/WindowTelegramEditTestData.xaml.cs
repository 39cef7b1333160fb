/*
 * Dialog window for editing telegram test data. It builds a ViewModelTelegramEditTestData from a
 * TelegramDataPlace and SettingsDetails and uses it as data context. The view model's Closed event
 * sets DialogResult once, and its loading and loaded events show or hide a busy indicator over the
 * calculated results and dim or restore them, posted through a captured SynchronizationContext.
 * Validation errors raised in the XAML are counted and passed to the view model as
 * HasValidationErrors.
 */
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Threading;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaktionslogik für WindowTelegramEditTestData.xaml
    /// </summary>
    public partial class WindowTelegramEditTestData : WindowBase
    {
        #region private properties
        /// <summary>
        /// Captured in the constructor; the loading events post their UI changes through it so
        /// controls are changed on the context's thread, not on the thread that raises the event.
        /// </summary>
        private SynchronizationContext _context;
        #endregion

        #region properties
        private ViewModelTelegramEditTestData ViewModel { get; set; }
        #endregion

        #region private fields
        /// <summary>
        /// Running count of binding errors, plus one for each Added and minus one for each Removed;
        /// the view model is flagged while the count is above zero.
        /// </summary>
        private int _numberOfValidationErrors = 0;
        #endregion

        #region construction
        public WindowTelegramEditTestData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML elements exist before the lambdas
        /// below refer to them.
        /// </summary>
        [System.CLSCompliant(false)]
        public WindowTelegramEditTestData(TelegramDataPlace telegramDataPlace, SettingsDetails details) : this()
        {
            // When no context is current, a new DispatcherSynchronizationContext is created for
            // the dispatcher of the current thread.
            _context = SynchronizationContext.Current ?? new System.Windows.Threading.DispatcherSynchronizationContext();

            this.ViewModel = new ViewModelTelegramEditTestData(telegramDataPlace, details);
            this.DataContext = this.ViewModel;
            // DialogResult is set only if it has no value yet, so a second Closed event does not
            // replace the first result; on a window shown with ShowDialog, setting it also closes
            // the window.
            this.ViewModel.Closed += new ViewModelBase.ClosedEventHandler(r => { if (!DialogResult.HasValue) DialogResult = r; });
            // While results load, the busy indicator is shown and the results drop to half
            // opacity; Post queues the change without waiting for it.
            this.ViewModel.CalculatedResultsLoading_Event += () => _context.Post(_ => { BusyIndicatorCalculatedResults.Visibility = Visibility.Visible; ItemsControlCalculatedResults.Opacity = 0.5; }, null);
            this.ViewModel.CalculatedResultsLoaded_Event += () => _context.Post(_ => { BusyIndicatorCalculatedResults.Visibility = Visibility.Collapsed; ItemsControlCalculatedResults.Opacity = 1; }, null);
        }
        #endregion

        #region public static methods
        #endregion

        #region public methods
        #endregion

        #region [protected] methods
        #endregion

        #region private methods
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            this.ViewModel.HasValidationErrors = (_numberOfValidationErrors > 0);
        }

        private void ButtonLoadDefaultData_Click(object sender, RoutedEventArgs e)
        {
            // causes that the PropertyChanged event for the EvaluatedResults is invoked
            this.ViewModel.Model.OnPropertyChanged("EvaluatedResults");
        }
        #endregion
    }
}
