/*
 * Dialog window for editing the time stamp of an evaluated result. The constructor with arguments
 * builds a ViewModelTelegramEditTimeStamp from an EvaluatedResult and a ModelTelegramEditTestData,
 * makes it the data context and lets its Closed event set DialogResult once. Validation errors
 * from the XAML are counted so the view model knows whether any remain.
 */
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using System;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Interaktionslogik für WindowTelegramEditTimeStamp.xaml
    /// </summary>
    public partial class WindowTelegramEditTimeStamp : WindowBase
    {
        #region properties
        private ViewModelTelegramEditTimeStamp ViewModel { get; set; }
        #endregion

        #region private fields
        /// <summary>
        /// Example: two errors added and then one removed leaves the count at 1, so
        /// HasValidationErrors stays true.
        /// </summary>
        private int _numberOfValidationErrors = 0;
        #endregion

        #region construction
        public WindowTelegramEditTimeStamp()
        {
            InitializeComponent();
        }

        public WindowTelegramEditTimeStamp(EvaluatedResult evaluatedResult, ModelTelegramEditTestData modelTelegramEditTestData)
            : this()
        {
            this.ViewModel = new ViewModelTelegramEditTimeStamp(evaluatedResult, modelTelegramEditTestData);

            this.DataContext = this.ViewModel;

            // The HasValue check keeps the first result if Closed is raised more than once.
            ViewModel.Closed += new ViewModelBase.ClosedEventHandler(r => { if (!DialogResult.HasValue) DialogResult = r; }); ;
        }
        #endregion
        
        #region [protected] methods
        #endregion

        #region private methods
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            this.ViewModel.HasValidationErrors = (_numberOfValidationErrors > 0);
        }
        #endregion
    }
}
