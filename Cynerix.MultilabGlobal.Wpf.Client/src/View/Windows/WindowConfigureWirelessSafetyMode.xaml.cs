/*
 * Opens a window bound to a view model built from the current instrument entity, and closes it
 * when the view model raises Closed. On closing, the window disposes that view model and detaches
 * it from the window's DataContext.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    using System.Windows;
    using System.Windows.Controls;
    using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
    using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
    using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
    using Cynerix.MultilabGlobal.Service.General.Utils;

    /// <summary>
    /// Interaction logic for WindowConfigureWirelessSafetyMode.xaml
    /// </summary>
    public partial class WindowConfigureWirelessSafetyMode : WindowBase
    {
        public WindowConfigureWirelessSafetyMode()
        {
            InitializeComponent();
            DataContext = new ViewModelConfigureWirelessSafetyMode(Utils.GetCurrentInstrumentEntity());
            // The ViewModel property reads DataContext, so this subscription must follow the
            // assignment above. The bool result is ignored.
            ViewModel.Closed += (bool result) => { this.Close(); };
        }

        #region Properties

        public ViewModelConfigureWirelessSafetyMode ViewModel
        {
            // Yields null once OnClosing has cleared DataContext, or if DataContext holds another
            // type.
            get { return DataContext as ViewModelConfigureWirelessSafetyMode; }
        }

        #endregion

        #region Overrides

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            if (ViewModel != null)
            {
                ViewModel.Dispose();
            }

            // After this, ViewModel returns null, so a repeated OnClosing skips the dispose.
            DataContext = null;
        }

        #endregion
    }
}
