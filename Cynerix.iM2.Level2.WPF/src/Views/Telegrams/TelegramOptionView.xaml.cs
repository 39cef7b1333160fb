namespace Cynerix.iM2.Level2.WPF.Views.Telegrams
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TelegramOptionView.xaml: picks the parser type of a new telegram.
    /// </summary>
    public partial class TelegramOptionView : UserControl
    {
        public TelegramOptionView()
        {
            this.InitializeComponent();
        }
    }
}
