/*
 * Dialog window for adding an instrument to the given ModelRemoteInstrumentConnection, bound to a
 * ViewModelAddInstrument. The view model's Closed event sets DialogResult. Binding validation
 * events keep an error count that tells the view model whether input errors are showing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Model;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for WindowAddInstrument.xaml
    /// </summary>
    
    public partial class WindowAddInstrument : WindowBase
    {
        /// <summary>
        /// Number of validation errors currently reported by the window's bindings; only whether it
        /// is above zero reaches the view model.
        /// </summary>
        private int _numberOfValidationErrors = 0;

        public WindowAddInstrument(ModelRemoteInstrumentConnection ownerModel)
        {
            InitializeComponent();
            // The owner connection is passed to the view model; the window itself does not keep
            // it.
            this.DataContext = new ViewModelAddInstrument(ownerModel);

            ((ViewModelAddInstrument)this.DataContext).Closed += (bool r) =>
            {
                // Only the first result is kept, so a repeated Closed event changes nothing.
                if (!DialogResult.HasValue)
                    DialogResult = r;
            };
        }

        /// <summary>
        /// Each Added event raises the count and any other action lowers it; e.g. one Added
        /// followed by one Removed brings it back to 0 and clears HasValidationErrors.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            ((ViewModelAddInstrument)this.DataContext).HasValidationErrors = _numberOfValidationErrors > 0;
        }
    }
}
