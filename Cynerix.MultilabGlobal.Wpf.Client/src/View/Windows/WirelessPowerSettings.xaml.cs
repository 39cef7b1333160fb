/*
 * Window for wireless power settings that creates a ViewModelWirelessPowerSettings as data
 * context, sets DialogResult whenever the view model raises Closed, and counts validation errors
 * from the XAML to keep the view model's HasValidationErrors flag current.
 */
#region usings
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
#endregion

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaktionslogik für WirelessPowerSettings.xaml
    /// </summary>
    public partial class WirelessPowerSettings : WindowBase
    {
        #region private fields
        private int _numberOfValidationErrors = 0;
        #endregion

        #region construction
        public WirelessPowerSettings()
        {
            InitializeComponent();
            var viewModelWirelessPowerSettings = new ViewModelWirelessPowerSettings();
            // There is no HasValue check here, so each Closed event assigns DialogResult.
            viewModelWirelessPowerSettings.Closed += new ViewModelBase.ClosedEventHandler(r => { DialogResult = r; });
            this.DataContext = viewModelWirelessPowerSettings;
        }
        #endregion

        #region private methods
        /// <summary>
        /// The view model is read back from DataContext, so this handler relies on DataContext
        /// still holding the ViewModelWirelessPowerSettings set in the constructor.
        /// </summary>
        private void Window_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            ((ViewModelWirelessPowerSettings)this.DataContext).HasValidationErrors = (_numberOfValidationErrors > 0);
        }
        #endregion
    }
}
