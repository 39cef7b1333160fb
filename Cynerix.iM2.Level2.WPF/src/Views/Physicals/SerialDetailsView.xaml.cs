/*
 * Code-behind for the serial configuration form. It attaches uniqueness validation to the name
 * text box and the COM port combo box, and reports to the view model whether any validation error
 * is active. When the DataContext becomes a SerialDetailsViewModel, each binding receives its rule
 * once, fed with the view model's DataSource and Physical, and its target is then refreshed.
 * ValidationError events adjust a running count that drives HasValidationErrors. On load, a
 * validity check, name focus and a command-binding refresh are queued at background priority.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Linq;
using Cynerix.iM2.Level2.WPF.Common.Helpers;
using Cynerix.iM2.Level2.WPF.ValidationRules;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals 
{
    public partial class SerialDetailsView : UserControl
    {
        /// <summary>
        /// Net number of active validation errors reported through This_Error.
        /// </summary>
        int _numberOfValidationErrors = 0;

        public SerialDetailsView() 
        {
            InitializeComponent();
            // The rules need data from the view model, so they are attached when the DataContext
            // arrives rather than in the constructor.
            DataContextChanged += new DependencyPropertyChangedEventHandler(PhysicalDetailsView_DataContextChanged);
        }

        void PhysicalDetailsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null && DataContext is SerialDetailsViewModel)
            {
                UpdateNameValidationRules();
                UpdateComPortValidationRules();
            }
        }

        void UpdateNameValidationRules()
        {
            var viewModel = (SerialDetailsViewModel)DataContext;
            BindingExpressionBase expression = BindingOperations.GetBindingExpressionBase(TextBoxName, TextBox.TextProperty);
            if (expression is BindingExpression)
            {
                Binding binding = ((BindingExpression)expression).ParentBinding;
                // The parent Binding object outlives each DataContext change, so the count check
                // keeps the rule from being added a second time.
                if (binding.ValidationRules.OfType<PhysicalConfigurationUniqueNameValidationRule>().Count() == 0)
                {
                    PhysicalConfigurationUniqueNameValidationRule rule = new PhysicalConfigurationUniqueNameValidationRule();
                    rule.DataSource = viewModel.DataSource;
                    rule.Current = viewModel.Physical;
                    binding.ValidationRules.Add(rule);
                }
            }

            // UpdateTarget reloads the control from the source with the rule now in place.
            expression.UpdateTarget();
        }

        void UpdateComPortValidationRules()
        {
            var viewModel = (SerialDetailsViewModel)DataContext;
            BindingExpressionBase hostExpression = BindingOperations.GetBindingExpressionBase(ComboBoxComPorts, Selector.SelectedItemProperty);

            if (hostExpression is BindingExpression)
            {
                Binding hostBinding = ((BindingExpression)hostExpression).ParentBinding;
                if (hostBinding.ValidationRules.OfType<SerialUniqueHostPortValidationRule>().Count() == 0)
                {
                    SerialUniqueHostPortValidationRule rule = new SerialUniqueHostPortValidationRule();
                    rule.DataSource = viewModel.DataSource;
                    rule.Current = viewModel.Physical;
                    hostBinding.ValidationRules.Add(rule);
                }
            }
            // Same refresh for the COM port selection once its uniqueness rule is attached.
            hostExpression.UpdateTarget();
        }


        /// <summary>
        /// An Added action raises the count and any other action lowers it. For example, two errors
        /// added and one removed leaves 1, so HasValidationErrors stays true.
        /// </summary>
        void This_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            if (DataContext != null && DataContext is SerialDetailsViewModel)
            {
                var viewModel = (SerialDetailsViewModel)DataContext;
                viewModel.HasValidationErrors = (_numberOfValidationErrors > 0);
            }
        }

        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current != null)
            {
                // Queued at Background priority so it runs after the load pass has finished. It
                // runs only when a WPF Application object exists.
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    ValidationHelper.IsValid(this);
                    TextBoxName.Focus();
                    BindingHelper.UpdateCommandBindings();
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }
    }
}
