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
        /// Placeholder; its markup holds only an empty grid, so nothing binds yet.
        /// </summary>
        public UserControlRegisterTelegram()
        {
            InitializeComponent();
        }
        #endregion
    }
}
