using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for WindowClientConnectionMonitor.xaml
    /// </summary>
    public partial class WindowClientConnectionMonitor : WindowBase
    {
        /// <summary>
        /// Kept in a field as well as DataContext, so the window keeps a typed reference.
        /// </summary>
        private ViewModelClientConnectionMonitor _viewModel;

        public WindowClientConnectionMonitor()
        {
            InitializeComponent();

            // Acts as our ViewModel for this View
            _viewModel = new ViewModelClientConnectionMonitor();

            // When the view model reports Closed, its result becomes DialogResult only if none is
            // set yet.
            DataContext = _viewModel;

            // Connect view model closed event to close window
            (DataContext as ViewModelClientConnectionMonitor).Closed += r => { if (!DialogResult.HasValue) DialogResult = r; };
        }
    }
}
