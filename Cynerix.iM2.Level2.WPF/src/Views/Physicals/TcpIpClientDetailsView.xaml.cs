/*
 * Code-behind for the TCP/IP client details form. When the DataContext becomes a
 * TcpIpClientDetailsViewModel, a unique-name rule is attached to the Text binding of the name box,
 * wired to that view model's data source and configuration. The Error handler keeps a running
 * count of validation errors and mirrors whether it is above zero onto the view model. The Loaded
 * handler defers validation, focus and a command refresh.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common.Helpers;
using Cynerix.iM2.Level2.WPF.ValidationRules;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public partial class TcpIpClientDetailsView : UserControl
    {
        /// <summary>
        /// Incremented on each added error and decremented on each removed one.
        /// </summary>
        private int _numberOfValidationErrors;

        public TcpIpClientDetailsView()
        {
            InitializeComponent();

            DataContextChanged += PhysicalDetailsView_DataContextChanged;
        }

        private void PhysicalDetailsView_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null && DataContext is TcpIpClientDetailsViewModel)
            {
                TcpIpClientDetailsViewModel viewModel = (TcpIpClientDetailsViewModel)DataContext;

                System.Windows.Data.BindingExpressionBase binding = System.Windows.Data.BindingOperations.GetBindingExpressionBase(TextBoxName, TextBox.TextProperty);
                if (binding is System.Windows.Data.BindingExpression)
                {
                    System.Windows.Data.Binding b = ((System.Windows.Data.BindingExpression)binding).ParentBinding;

                    // Prevents a second rule being added when the DataContext changes again; an
                    // attached rule keeps its original DataSource and Current.
                    if (b.ValidationRules.OfType<PhysicalConfigurationUniqueNameValidationRule>().Count() == 0)
                    {
                        PhysicalConfigurationUniqueNameValidationRule rule = new PhysicalConfigurationUniqueNameValidationRule();
                        rule.DataSource = viewModel.DataSource;
                        rule.Current = viewModel.Physical;
                        b.ValidationRules.Add(rule);
                    }
                }
                // Pushes the source value back into the text box.
                binding.UpdateTarget();
            }
        }

        private void This_Error(object sender, System.Windows.Controls.ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                _numberOfValidationErrors++;
            }
            else
            {
                _numberOfValidationErrors--;
            }

            if (DataContext != null && DataContext is TcpIpClientDetailsViewModel)
            {
                ((TcpIpClientDetailsViewModel)DataContext).HasValidationErrors = _numberOfValidationErrors > 0;
            }
        }

        private void This_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (System.Windows.Application.Current != null)
            {
                // Background priority runs the work after queued higher-priority dispatcher work,
                // such as layout, has been processed.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ValidationHelper.IsValid(this);
                    TextBoxName.Focus();
                    BindingHelper.UpdateCommandBindings();
                }), DispatcherPriority.Background);
            }
        }
    }
}
