using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaction logic for WindowAddTelegram.xaml
    /// </summary>
    public partial class WindowAddTelegram : WindowBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowAddTelegram" /> class.
        /// </summary>
        /// <param name="telegrams">The telegrams.</param>
        /// <param name="details">The settings details.</param>
        public WindowAddTelegram(ObservableCollection<Telegram> telegrams, SettingsDetails details) : this(telegrams, details, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowAddTelegram" /> class.
        /// </summary>
        /// <param name="telegrams">The telegrams.</param>
        /// <param name="details">The settings details.</param>
        /// <param name="originalTelegram">The telegram to copy</param>
        public WindowAddTelegram(ObservableCollection<Telegram> telegrams, SettingsDetails details, Telegram originalTelegram)
        {
            InitializeComponent();

            // originalTelegram is null when the two-argument constructor is used.
            ViewModel = new ViewModelAddTelegram(telegrams, details, originalTelegram);
            DataContext = ViewModel;
            // Setting DialogResult closes a modal window, so only the first result from the view
            // model is kept and a later Closed event cannot set it again.
            ViewModel.Closed += result => { if (!DialogResult.HasValue) { DialogResult = result; } };
        }

        private ViewModelAddTelegram ViewModel {
            get;
            set;
        }
    }
}
