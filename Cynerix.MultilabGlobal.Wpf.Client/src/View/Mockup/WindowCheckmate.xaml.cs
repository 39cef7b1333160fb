/*
 * Code-behind for a dialog bound to a ViewModelCheckMate built from the owner model and a
 * CheckmateConfiguration. It counts the validation errors raised by bound controls and copies
 * whether any remain into the view model.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.UserControls;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for WindowCheckmate.xaml
    /// </summary>
    public partial class WindowCheckmate : WindowBase
    {
        /// <summary>
        /// Running count of active validation errors: each Added action raises it and every other
        /// action lowers it.
        /// </summary>
        private int _numberOfValidationErrors = 0;

        public WindowCheckmate(object ownerModel, CheckmateConfiguration configuration)
        {
            InitializeComponent();

            DataContext = new ViewModelCheckMate(ownerModel, configuration);

            // Connect view model closed event to close window
            (DataContext as ViewModelCheckMate).Closed += r => { if (!DialogResult.HasValue) DialogResult = r; };
        }

        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            // Example: two errors added and one removed leave 1, so HasValidationErrors stays true
            // until the count is back at 0.
            if (e.Action == ValidationErrorEventAction.Added) _numberOfValidationErrors++;
            else _numberOfValidationErrors--;
            (DataContext as ViewModelCheckMate).HasValidationErrors = _numberOfValidationErrors > 0 ? true : false;
        }
    }
}
