namespace Cynerix.iM2.Level2.WPF.Views.Telegrams.Registers
{
    using Cynerix.iM2.Level2.WPF.Common.Helpers;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for RegisterTelegramDetailsView.xaml
    /// </summary>
    public partial class RegisterTelegramDetailsView : UserControl
    {
        #region Members

        /// <summary>
        /// Counter to check if validation errors are existing.
        /// </summary>
        private int _numberOfValidationErrors;

        #endregion

        #region Public Members

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterTelegramDetailsView"/> class.
        /// </summary>
        public RegisterTelegramDetailsView()
        {
            this.InitializeComponent();

            // Return when hosted in the Visual Studio designer, where no application is available.
            if (Application.Current == null)
            {
                return;
            }

            // The handler is attached only at run time; in the designer the constructor returns
            // early.
            this.DataContextChanged += this.RegisterTelegramDetailsView_DataContextChanged;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Occurs when the view's data context changed.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">The event arguments.</param>
        private void RegisterTelegramDetailsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // The cast result is not used, so a data context change currently has no effect on
                // this view.
                var viewModel = this.DataContext as RegisterTelegramDetailsViewModel;
            }
        }

        /// <summary>
        /// Event handler when validation error occurs
        /// Count the number of errors and if any exist inform the view model.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">The event arguments.</param>
        private void This_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                this._numberOfValidationErrors++;
            }
            else
            {
                this._numberOfValidationErrors--;
            }

            // The error count is kept in the view, and the view model only receives the resulting
            // flag; a count of 0 clears it.
            if (this.DataContext != null && this.DataContext is RegisterTelegramDetailsViewModel)
            {
                ((RegisterTelegramDetailsViewModel)this.DataContext).HasValidationErrors = this._numberOfValidationErrors > 0;
            }
        }

        /// <summary>
        /// Event handler when the control is loaded.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">The event arguments.</param>
        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            // Return when hosted in the Visual Studio designer, where no application is available.
            if (Application.Current == null)
            {
                return;
            }

            // The work is queued at Background priority so that it runs after bindings and layout
            // are complete, when validation and focus can take effect.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Initially validate all validation rules
                    ValidationHelper.IsValid(this);

                    // Initially set focus to the name text box
                    this.TextBoxName.Focus();

                    // Initially force to update all command bindings
                    BindingHelper.UpdateCommandBindings();
                }),
                DispatcherPriority.Background);
        }

        private void ListBoxItemMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as RegisterTelegramDetailsViewModel;

            if (viewModel != null)
            {
                if (viewModel.UseAvailableBlockCommand.CanExecute(null))
                {
                    // Both list boxes share the double-click style, so only a double-click on the
                    // available blocks list triggers the add.
                    if (sender == this.ListBoxAvailableBlocks)
                    {
                        viewModel.UseAvailableBlockCommand.Execute(null);
                    }
                }
            }
        }

        #endregion
    }
}
