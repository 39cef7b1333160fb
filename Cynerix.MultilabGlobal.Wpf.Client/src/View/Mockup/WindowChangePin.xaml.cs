/*
 * Code-behind for a PIN change dialog that binds a new ViewModelChangePin and lets its Closed
 * event set the dialog result when none is set yet.
 */
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.View.UserControls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for WindowChangePin.xaml
    /// </summary>
    public partial class WindowChangePin : WindowBase
    {
        public WindowChangePin()
        {
            InitializeComponent();

            // The Closed subscription below reads DataContext back, so it has to follow this
            // assignment.
            DataContext = new ViewModelChangePin();

            // Connect view model closed event to close window
            (DataContext as ViewModelChangePin).Closed += r => { if (!DialogResult.HasValue) DialogResult = r; };
        }
    }
}
