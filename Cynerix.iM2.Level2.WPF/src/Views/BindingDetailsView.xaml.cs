using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Cynerix.iM2.Level2.WPF.Common.Helpers;
using Cynerix.iM2.Level2.WPF.ValidationRules.Specialized;

namespace Cynerix.iM2.Level2.WPF.Views
{
    /// <summary>
    /// Channel configuration details view
    /// </summary>
    public partial class BindingDetailsView
    {
        /// <summary>
        /// Count of validation errors
        /// </summary>
        private int _numberOfValidationErrors;

        /// <summary>
        /// Constructor
        /// </summary>
        public BindingDetailsView()
        {
            // Only one handler is ever attached, in the constructor, so each data context change
            // runs the setup once.
            InitializeComponent();

            //We just want to initialize our code behind just once
            //As this callback is called by the UI thread no locking is required here
            DataContextChanged += BindingDetailsView_DataContextChanged;
        }

        /// <summary>
        /// Initializes the code behind on DataContextChanged
        /// </summary>
        private void BindingDetailsView_DataContextChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            //Execute some special handling on the first occurrence
            if (DataContext != null &&
                DataContext is BindingDetailsViewModel)
            {
                //Register the unique name constraint rule for the textbox
                BindingDetailsViewModel dataContext =
                    (BindingDetailsViewModel)DataContext;


                //Get the textbox name binding to subscribe on errors and to initially
                //run the validation rules
                BindingExpressionBase bindingExpressionBase =
                    BindingOperations.GetBindingExpressionBase(
                        TextBoxName,
                        TextBox.TextProperty);
                // Only a plain BindingExpression exposes ParentBinding; multi or priority bindings
                // get no unique name rule.
                if (bindingExpressionBase is BindingExpression)
                {
                    BindingExpression bindingExpression =
                        (BindingExpression)bindingExpressionBase;
                    Binding binding = bindingExpression.ParentBinding;

                    //Add validation rule if unique name constraint
                    if (binding.ValidationRules
                        .OfType<ValidationRules.ChannelConfigurationUniqueNameValidationRule>().Count() == 0)
                    {
                        // The rule is added only once, even when the data context changes more
                        // than once. Later changes keep the DataSource and Current captured here.
                        ValidationRules.ChannelConfigurationUniqueNameValidationRule uniqueNameValidationRule =
                            new ValidationRules.ChannelConfigurationUniqueNameValidationRule();
                        uniqueNameValidationRule.DataSource = dataContext.DataSource;
                        uniqueNameValidationRule.Current = dataContext.Binding;
                        binding.ValidationRules.Add(uniqueNameValidationRule);
                    }
                }
                // Runs the bound value through the binding again, so rule results show up straight
                // away. If TextBoxName had no binding, this would throw, because the expression
                // would be null.
                bindingExpressionBase.UpdateTarget();


                //Get the physical selection combobox binding to subscribe on errors
                //and to initially run the validation rules
                bindingExpressionBase =
                    BindingOperations.GetBindingExpressionBase(
                        PhysicalSelectionComboBox,
                        ComboBox.SelectedItemProperty);
                if (bindingExpressionBase is BindingExpression)
                {
                    BindingExpression bindingExpression =
                        (BindingExpression)bindingExpressionBase;
                    Binding binding = bindingExpression.ParentBinding;

                    // Any() here does the same job as Count() == 0 above; it keeps the rule from
                    // being added twice.
                    if (!binding.ValidationRules
                        .OfType<PhysicalBindingValidationRule>().Any())
                    {
                        PhysicalBindingValidationRule physicalBindingValidationRule =
                            new PhysicalBindingValidationRule();
                        physicalBindingValidationRule.DataSource =
                            dataContext.DataSource;
                        physicalBindingValidationRule.Current =
                            dataContext.Binding;
                        binding.ValidationRules.Add(physicalBindingValidationRule);
                    }

                    // Unlike the name binding, this refresh happens only when the expression is a
                    // BindingExpression.
                    bindingExpressionBase.UpdateTarget();
                }
            }
        }

        /// <summary>
        /// Count of validation error update
        /// </summary>
        private void This_Error(object sender, ValidationErrorEventArgs e)
        {
            // Every Added error is later matched by a Removed one, so the counter goes back to
            // zero once all errors are cleared.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                _numberOfValidationErrors++;
            }
            else // e.Action==ValidationErrorEventAction.Removed
            {
                _numberOfValidationErrors--;
            }

            // HasValidationErrors is true whenever at least one error is still recorded. A data
            // context of another type is never updated.
            if (DataContext != null &&
                DataContext is BindingDetailsViewModel)
            {
                ((BindingDetailsViewModel)DataContext).HasValidationErrors = _numberOfValidationErrors > 0;
            }
        }

        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a running WPF application, for example in a designer or a test host, the
            // deferred validation and focus are skipped.
            if (Application.Current != null)
            {
                //Execute on Background priority so data binding is complete
                Dispatcher.BeginInvoke(new System.Action(
                    () =>
                    {
                        //Validate initially to see severe errors already
                        ValidationHelper.IsValid(this);

                        //Put focus on input element
                        TextBoxName.Focus();

                        //Update the command bindings so correct commands are enabled
                        BindingHelper.UpdateCommandBindings();
                    }), DispatcherPriority.Background, null);
            }
        }

    }
}
