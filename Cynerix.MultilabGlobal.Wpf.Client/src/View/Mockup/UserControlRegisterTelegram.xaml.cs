using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for UserControlRegisterTelegram.xaml
    /// </summary>
    public partial class UserControlRegisterTelegram : UserControl
    {
        #region Constructors
        /// <summary>
        /// Shows the ViewModelRegisterTelegram given as DataContext.
        /// </summary>
        public UserControlRegisterTelegram()
        {
            InitializeComponent();
        }
        #endregion
    }
}
