using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// The trend chart (037 Chart in a WindowsFormsHost) of the measurement screen; setting
    /// TrendingMode loads and draws the trend of that kind.
    /// </summary>
    public class UserControlTrending : UserControl
    {
        public UserControlTrending()
        {
            ViewModel = new ViewModelTrending();
            DataContext = ViewModel;
            Content = new WindowsFormsHost { Child = ViewModel.ChartHandle };
        }

        public ViewModelTrending ViewModel { get; private set; }

        public TrendingMode TrendingMode
        {
            get { return ViewModel.TrendingMode; }
            set
            {
                ViewModel.TrendingMode = value;
                ViewModel.RefreshChart();
            }
        }
    }
}
