/*
 * Code-behind for a user control that, right after loading its markup, creates its own
 * ViewModelCalculatedResult as data context for its bindings.
 */
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for CalculatedResult.xaml
    /// </summary>
    public partial class CalculatedResult : UserControl
    {
        #region construction
        public CalculatedResult()
        {
            InitializeComponent();
            this.DataContext = new ViewModelCalculatedResult();
        }
        #endregion
    }
}
