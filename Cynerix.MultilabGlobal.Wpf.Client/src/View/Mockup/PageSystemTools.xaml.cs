using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// The system tools page (reached from the main window's navigation and from the licensing
    /// and preview-feature pages): software/firmware update, logs, database, PINs, calibration.
    /// </summary>
    public partial class PageSystemTools
    {
        private readonly ViewModelSystemTools _viewModel;

        public PageSystemTools()
        {
            InitializeComponent();
            App.Current.SetViewTitle(LocalizationManager.GetTranslatedText("Systemtools"));

            _viewModel = new ViewModelSystemTools(App.Current.ViewModelMain) { Model = new ModelSystemTools() };
            DataContext = _viewModel;

            // The licensing and preview-feature commands navigate through the page's service,
            // which exists once the page is shown in the frame.
            Loaded += (s, e) => _viewModel.NavigationService = NavigationService;
        }
    }
}
