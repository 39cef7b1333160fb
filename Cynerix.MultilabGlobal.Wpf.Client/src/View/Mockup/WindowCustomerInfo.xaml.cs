/*
 * Code-behind for a dialog that shows a given CustomerInfo through a ViewModelCustomerInfo. The
 * view model is kept in the public ViewModel property as well as the data context, and its Closed
 * event sets the dialog result when none is set yet.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.UserControls;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for WindowCustomerInfo.xaml
    /// </summary>
    public partial class WindowCustomerInfo : WindowBase
    {
        public ViewModelCustomerInfo ViewModel { get; set; }

        public WindowCustomerInfo(CustomerInfo customerInfo)
        {
            InitializeComponent();

            ViewModel = new ViewModelCustomerInfo(customerInfo);
            // ViewModel and DataContext hold the same instance, so the Closed subscription below
            // attaches to the view model that ViewModel exposes.
            DataContext = ViewModel;

            // Connect view model closed event to close window
            (DataContext as ViewModelCustomerInfo).Closed += r => { if (!DialogResult.HasValue) DialogResult = r; };
        }
    }
}
