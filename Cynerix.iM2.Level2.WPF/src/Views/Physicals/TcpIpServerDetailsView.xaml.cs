/*
 * Code-behind for the TCP/IP server details form. When the DataContext becomes a
 * TcpIpServerDetailsViewModel, two rules are attached: a unique-name rule on the name box's Text
 * binding and a unique host-port rule on the port box's Text binding. Both are wired to the view
 * model's data source and configuration. The Error handler counts validation errors and mirrors
 * whether any remain onto the view model. The Loaded handler defers validation, focus on the name
 * box and a command refresh.
 */
using System;
using System.Windows.Controls;
using Cynerix.iM2.Level2.WPF.ValidationRules;
using System.Linq;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common.Helpers;
using System.Windows.Threading;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public partial class TcpIpServerDetailsView : UserControl
    {
        /// <summary>
        /// Incremented on each added error and decremented on each removed one; only whether it is
        /// above zero is published.
        /// </summary>
        private int _numberOfValidationErrors;

        public TcpIpServerDetailsView()
        {
            InitializeComponent();

            DataContextChanged += PhysicalDetailsView_DataContextChanged;
        }

        private void PhysicalDetailsView_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null && DataContext is TcpIpServerDetailsViewModel)
            {
                // Each step looks up its own binding and refreshes its own text box.
                AddNameValidationRules();
                AddPortValidationRules();
            }
        }

        private void AddNameValidationRules()
        {
            // The cast depends on the caller having already checked the DataContext type.
            TcpIpServerDetailsViewModel viewModel = (TcpIpServerDetailsViewModel)DataContext;

            System.Windows.Data.BindingExpressionBase binding = System.Windows.Data.BindingOperations.GetBindingExpressionBase(TextBoxName, TextBox.TextProperty);

            if (binding is System.Windows.Data.BindingExpression)
            {
                System.Windows.Data.Binding b = ((System.Windows.Data.BindingExpression)binding).ParentBinding;

                // Prevents duplicate rules across repeated DataContext changes; an attached rule
                // keeps its original DataSource and Current.
                if (b.ValidationRules.OfType<PhysicalConfigurationUniqueNameValidationRule>().Count() == 0)
                {
                    PhysicalConfigurationUniqueNameValidationRule rule = new PhysicalConfigurationUniqueNameValidationRule();
                    rule.DataSource = viewModel.DataSource;
                    rule.Current = viewModel.Physical;
                    b.ValidationRules.Add(rule);
                }
            }
            // Pushes the source value back into the name box.
            binding.UpdateTarget();
        }

        private void AddPortValidationRules()
        {
            TcpIpServerDetailsViewModel viewModel = (TcpIpServerDetailsViewModel)DataContext;

            System.Windows.Data.BindingExpressionBase binding = System.Windows.Data.BindingOperations.GetBindingExpressionBase(TextBoxPort, TextBox.TextProperty);

            if (binding is System.Windows.Data.BindingExpression)
            {
                System.Windows.Data.Binding b = ((System.Windows.Data.BindingExpression)binding).ParentBinding;

                // The port rule receives the same data source and current configuration as the
                // name rule.
                if (b.ValidationRules.OfType<TcpIpServerUniqueHostPortValidationRule>().Count() == 0)
                {
                    TcpIpServerUniqueHostPortValidationRule rule = new TcpIpServerUniqueHostPortValidationRule();
                    rule.DataSource = viewModel.DataSource;
                    rule.Current = viewModel.Physical;
                    b.ValidationRules.Add(rule);
                }
            }
            // Pushes the source value back into the port box.
            binding.UpdateTarget();
        }

        private void This_Error(object sender, System.Windows.Controls.ValidationErrorEventArgs e)
        {
            // Any action other than Added is counted as a removal.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                _numberOfValidationErrors++;
            }
            else
            {
                _numberOfValidationErrors--;
            }

            // The error count keeps changing even when no matching view model is present to
            // receive it.
            if (DataContext != null && DataContext is TcpIpServerDetailsViewModel)
            {
                ((TcpIpServerDetailsViewModel)DataContext).HasValidationErrors = _numberOfValidationErrors > 0;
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
