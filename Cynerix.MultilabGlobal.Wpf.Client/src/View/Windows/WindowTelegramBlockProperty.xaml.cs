/*
 * A dialog for editing the properties of a telegram block through its view model. The view model's
 * Closed result sets the dialog result unless one is already set. The window counts validation
 * errors raised by its controls and tells the view model whether any remain.
 */
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaction logic for WindowTelegramBlockProperty.xaml
    /// </summary>
    public partial class WindowTelegramBlockProperty : WindowBase
    {
        public ViewModelTelegramBlockProperty ViewModel { get; private set; }
        /// <summary>
        /// Raised by one Validation_Error call per Added event and lowered by one per removal. It
        /// stays at 0 or more as long as events come in pairs.
        /// </summary>
        private int _numberOfValidationErrors = 0; // counting the number of controls that has a Validation Error

        /// <summary>
        /// Only loads the XAML; the other constructor chains to it and then sets the view model.
        /// </summary>
        public WindowTelegramBlockProperty()
        {
               InitializeComponent();
        }

        [System.CLSCompliant(false)]
        public WindowTelegramBlockProperty(TelegramBlockBase telegramBlock, MultilabGlobal.Service.General.DataEntities.SettingsDetails settingsDetails) : this()
        {
            ViewModel = new ViewModelTelegramBlockProperty(telegramBlock, settingsDetails);
            DataContext = this.ViewModel;
            // The result is applied only if no dialog result is set yet, so a result already set
            // by closing is not overwritten.
            this.ViewModel.Closed += result => { if (!DialogResult.HasValue) { DialogResult = result; } };
        }

        /// <summary>
        /// Updates the count and sets HasValidationErrors on the DataContext, which must be the
        /// view model set by the second constructor. Example: two invalid fields give 2 and true;
        /// after one is fixed, 1 and still true; after both, 0 and false.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {

            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            (this.DataContext as ViewModelTelegramBlockProperty).HasValidationErrors = (_numberOfValidationErrors > 0);
        }
    }
}
