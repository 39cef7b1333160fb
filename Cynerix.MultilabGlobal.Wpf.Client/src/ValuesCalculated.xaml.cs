using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
namespace Cynerix.MultilabGlobal.Wpf.Client
{
/// <summary>
/// Calculated measurement results to display at status monitor.
/// </summary>
public partial class ValuesCalculated : UserControl
{
public ValuesCalculated()
{
InitializeComponent();
// Each instance creates its own view model, overriding any DataContext set in XAML.
DataContext = new ViewModelCalculatedResult();
}
}
}
