using System.Collections;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// The output telegrams of the open communication page (App.Current.Properties
    /// "CurrentTelegramSettings" / "CurrentSingleTelegramSettings", set by the page's view model).
    /// </summary>
    public class UserControlTelegram : UserControl
    {
        private readonly DataGrid _telegrams = new DataGrid { AutoGenerateColumns = true };

        public UserControlTelegram()
        {
            Content = _telegrams;
            Loaded += (s, e) => _telegrams.ItemsSource = App.Current.Properties["CurrentTelegramSettings"] as IEnumerable;
        }

        /// <summary>Removes all telegram entries (when register input replaces them).</summary>
        public void ResetTelegrams()
        {
            (App.Current.Properties["CurrentTelegramSettings"] as IList)?.Clear();
            (App.Current.Properties["CurrentSingleTelegramSettings"] as IList)?.Clear();
            _telegrams.Items.Refresh();
        }
    }
}
