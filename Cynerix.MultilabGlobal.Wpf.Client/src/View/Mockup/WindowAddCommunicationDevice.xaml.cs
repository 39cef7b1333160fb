/*
 * Dialog window for adding a communication device. When its ViewModelAddCommunicationDevice raises
 * Closed with a result, that result goes into DialogResult, which in WPF closes a window shown
 * with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;


namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for WindowAddCommunicationDevice.xaml
    /// </summary>
    public partial class WindowAddCommunicationDevice : WindowBase
    {
       

        public WindowAddCommunicationDevice()
        {
            InitializeComponent();
            this.DataContext = new ViewModelAddCommunicationDevice();
            ((ViewModelAddCommunicationDevice)this.DataContext).Closed+= (bool r) =>
                {
                    // Keeps the first result only, so a later Closed event cannot overwrite one
                    // already set.
                    if (!DialogResult.HasValue)
                        DialogResult = r;
                };
        }
    }
}
