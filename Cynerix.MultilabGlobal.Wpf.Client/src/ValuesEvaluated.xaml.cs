using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
namespace Cynerix.MultilabGlobal.Wpf.Client
{
/// <summary>
/// Evaluated measurement results at status monitor.
/// </summary>
public partial class ValuesEvaluated : UserControl
{
public ValuesEvaluated()
{
InitializeComponent();
// Each instance creates its own view model, overriding any DataContext set in XAML.
DataContext = new ViewModelEvaluatedResult();
}
}
}
