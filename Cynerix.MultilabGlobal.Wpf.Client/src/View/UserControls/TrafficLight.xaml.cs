using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for TrafficLight.xaml
    /// </summary>
    public partial class TrafficLight : UserControl
    {
        public TrafficLight()
        {
            // Any DataContext inherited from a parent is replaced, so bindings inside resolve
            // against ViewModelTrafficLight.
            InitializeComponent();
            // Bad Practise: The UserControl is designed to configure the binding to its viewmodel within itself
            this.DataContext = new ViewModelTrafficLight();        
        }
    }
}
