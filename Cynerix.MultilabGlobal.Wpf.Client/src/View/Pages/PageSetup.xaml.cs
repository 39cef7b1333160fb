/*
 * Code-behind for a settings page that edits the parameters and station mode of the setting set
 * currently being edited, reached through the statically imported CurrentEditedSetViewModel. On
 * first load it hides the loading overlay through the captured synchronization context. On exit it
 * folds the page's change flag into the edited set and navigates to the settings overview.
 * ClosePage lets a host read PageDialogResult through the On_PageClose event.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using static Cynerix.MultilabGlobal.Wpf.Client.Classes.SettingEditor;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Pages
{
    /// <summary>
    /// Interaction logic for PageSetup.xaml
    /// </summary>
    public partial class PageSetup : Page, IPageBase
    {
        readonly SynchronizationContext _context;
        public event OnPageClosed On_PageClose;
        public bool PageDialogResult { get; set; }


        public PageSetup()
        {
            // Captured at construction so later callbacks run on the UI thread's context; a
            // DispatcherSynchronizationContext is created when none is current.
            _context = SynchronizationContext.Current ?? new DispatcherSynchronizationContext();

            // InitializeComponent runs inside an ExecutionLogger scope under the OnDemand
            // category.
            using(new ExecutionLogger("PageSetup.InitializeComponent",CategorySource.OnDemand))
                InitializeComponent();
            Loaded += PageSetup_Loaded;

            // The view model takes the edited set's parameters and station mode, so that set's
            // Model and SettingsDetails must exist before this page is created.
            DataContext = new ViewModelSetup(CurrentEditedSetViewModel.Model.SettingsDetails.Parameters,
                                             CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.StationMode);
        }

        private void PageSetup_Loaded(object sender, RoutedEventArgs e)
        {
            // Posted rather than run inline, so the overlay is hidden after the current Loaded
            // dispatch; the handler unhooks itself, so later loads, such as navigating back, leave
            // the overlay alone.
            _context.Post(_ =>
            {
                LightBoxUtils.HideLoading();
                this.Loaded -= PageSetup_Loaded;
            }, null);
        }

        public void ButtonExit_Click(object sender, RoutedEventArgs e)
        {
            // Acts as a logical OR. Once the edited set is marked changed it stays so; otherwise
            // it takes the setup model's flag. For example, false with true gives true, and true
            // with false stays true.
            CurrentEditedSetViewModel.Model.HasChanges = CurrentEditedSetViewModel.Model.HasChanges
                                                             ? CurrentEditedSetViewModel.Model.HasChanges
                                                             : (DataContext as ViewModelSetup).ModelSetup.HasChanges;
            // After leaving for the settings overview, the window title is reset to Main.
            NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));

            App.Current.MainWindow.Title = "Main";
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Opens the DAQ settings dialog modally, owned by the main window.
            DAQSettings daqDemo = new DAQSettings();
            
            daqDemo.Owner = App.Current.MainWindow;
            daqDemo.ShowDialog();
        }

        public void ClosePage(bool pageDialogResult)
        {
            // PageDialogResult is set before the event fires so subscribers can read it from the
            // page they receive.
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }
    }
}
