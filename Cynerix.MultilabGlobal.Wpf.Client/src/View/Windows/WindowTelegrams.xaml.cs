/*
 * Dialog window for telegrams whose constructor with arguments builds a ViewModelTelegram from the
 * settings details and the set view model currently being edited, binds it as data context, and
 * sets DialogResult once when the view model closes.
 */
using System.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaktionslogik für WindowTelegrams.xaml
    /// </summary>
    public partial class WindowTelegrams : WindowBase
    {
        #region private properties
        private ViewModelTelegram ViewModel { get; set; }
        #endregion

        #region construction
        public WindowTelegrams()
        {
            InitializeComponent();
        }

        public WindowTelegrams(SettingsDetails details)
            : this()
        {
            // SettingEditor.CurrentEditedSetViewModel is read once, when the window is
            // constructed, so the view model keeps the set that was current at that moment.
            this.ViewModel = new ViewModelTelegram(details, SettingEditor.CurrentEditedSetViewModel);
            this.DataContext = this.ViewModel;
            this.ViewModel.Closed += new ViewModelBase.ClosedEventHandler(r => { if (!DialogResult.HasValue) DialogResult = r; });
        }
        #endregion
    }
}
