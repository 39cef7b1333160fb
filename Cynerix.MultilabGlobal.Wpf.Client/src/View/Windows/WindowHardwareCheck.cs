/*
 * Hosts the hardware check view: it creates its view model as the data context, tells it when the
 * window has loaded, and refuses to close while the view model reports a check in progress.
 */
using System.Windows;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows {
    /// <summary>
    /// Interaction logic for WindowHardwareCheck.xaml
    /// </summary>
    public partial class WindowHardwareCheck : Cynerix.MultilabGlobal.Wpf.Client.View.Base.WindowBase {
        #region Ctor

        public WindowHardwareCheck() {
            InitializeComponent();

            this.ViewModel = new ViewModel.ViewModelHardwareCheck();
            this.DataContext = this.ViewModel;
        }

        #endregion

        #region Properties

        public Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelHardwareCheck ViewModel { get; set; }

        #endregion

        #region Events

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Cancelling the close keeps the window open until InProgress becomes false.
            if(ViewModel.InProgress) e.Cancel = true;
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e) {
            this.ViewModel.OnViewLoaded();
        }

        #endregion
    }
}
