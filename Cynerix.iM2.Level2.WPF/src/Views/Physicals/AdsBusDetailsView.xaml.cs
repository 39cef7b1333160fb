/*
 * Code-behind for the ADS bus details form. When an AdsBusDetailsViewModel becomes the
 * DataContext, it attaches custom validation rules to the bindings of the name, output variable,
 * input variable and four address-space text boxes, and each rule gets the view model's DataSource
 * and Physical. A change in any address-space box queues a revalidation of the other three.
 * Validation errors raised in the view are counted in a field and copied into the view model's
 * HasValidationErrors. On load, the view runs a deferred validation, focuses the name box and
 * refreshes command bindings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Helpers;
using Cynerix.iM2.Level2.WPF.ValidationRules;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    /// <summary>
    /// Interaction logic for AdsBusDetailsView.xaml
    /// </summary>
    public partial class AdsBusDetailsView : UserControl
    {
        #region constructors

        /// <summary>
        /// Rules are not attached here but from DataContextChanged, because they need the view
        /// model's DataSource and Physical, which exist only once a DataContext is set.
        /// </summary>
        public AdsBusDetailsView()
        {
            InitializeComponent();

            DataContextChanged += AdsBusDetailsView_DataContextChanged;
        }

        #endregion

        #region methods

        private void AdsBusDetailsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext, null included, is ignored, so rules are set up only for this
            // view model type.
            if (DataContext != null && DataContext is AdsBusDetailsViewModel)
            {
                UpdateNameValidationRules();
                UpdateOutputVarValidationRules();
                UpdateInputVarValidationRules();
                // The four address-space boxes share one rule type, and the PropertyType argument
                // tells each rule instance which field it checks.
                UpdateAddressSpaceValidationRules(TextBoxAdsPort, AdsBusAddressSpaceValidationRule.PropertyType.AdsPort);
                UpdateAddressSpaceValidationRules(TextBoxBufferCapacity, AdsBusAddressSpaceValidationRule.PropertyType.Capacity);
                UpdateAddressSpaceValidationRules(TextBoxIndexGroup, AdsBusAddressSpaceValidationRule.PropertyType.IndexGroup);
                UpdateAddressSpaceValidationRules(TextBoxOffset, AdsBusAddressSpaceValidationRule.PropertyType.Offset);
            }
        }

        /// <summary>
        /// Looks up the binding behind TextBoxName.Text and, if it is a single Binding, adds a
        /// unique-name rule seeded with the model's DataSource and the Physical being edited. The
        /// OfType check stops the rule from being added twice when the DataContext changes again,
        /// and an existing rule is left unchanged.
        /// </summary>
        private void UpdateNameValidationRules()
        {
            var model = (AdsBusDetailsViewModel)DataContext;

            var expression = BindingOperations.GetBindingExpressionBase(TextBoxName, TextBox.TextProperty);
            // Only a BindingExpression exposes the single ParentBinding whose ValidationRules are
            // extended here; other expression kinds get no rule.
            if (expression is BindingExpression)
            {
                var binding = ((BindingExpression)expression).ParentBinding;

                if (binding.ValidationRules.OfType<PhysicalConfigurationUniqueNameValidationRule>().Count() == 0)
                {
                    var customRule = new PhysicalConfigurationUniqueNameValidationRule();
                    customRule.DataSource = model.DataSource;
                    customRule.Current = model.Physical;

                    binding.ValidationRules.Add(customRule);
                }
            }

            // Refreshes the text box from the bound property once the rules are in place.
            expression.UpdateTarget();
        }

        /// <summary>
        /// Same steps as UpdateNameValidationRules, applied to TextBoxOutputVar with an
        /// AdsBusUniqueOutputVarValidationRule.
        /// </summary>
        private void UpdateOutputVarValidationRules()
        {
            var model = (AdsBusDetailsViewModel)DataContext;

            var expression = BindingOperations.GetBindingExpressionBase(TextBoxOutputVar, TextBox.TextProperty);
            if (expression is BindingExpression)
            {
                var binding = ((BindingExpression)expression).ParentBinding;

                if (binding.ValidationRules.OfType<AdsBusUniqueOutputVarValidationRule>().Count() == 0)
                {
                    var customRule = new AdsBusUniqueOutputVarValidationRule();
                    customRule.DataSource = model.DataSource;
                    customRule.Current = model.Physical;

                    binding.ValidationRules.Add(customRule);
                }
            }

            expression.UpdateTarget();
        }

        /// <summary>
        /// Same steps as UpdateNameValidationRules, applied to TextBoxInputVar with an
        /// AdsBusUniqueInputVarValidationRule.
        /// </summary>
        private void UpdateInputVarValidationRules()
        {
            var model = (AdsBusDetailsViewModel)DataContext;

            var expression = BindingOperations.GetBindingExpressionBase(TextBoxInputVar, TextBox.TextProperty);
            if (expression is BindingExpression)
            {
                var binding = ((BindingExpression)expression).ParentBinding;

                if (binding.ValidationRules.OfType<AdsBusUniqueInputVarValidationRule>().Count() == 0)
                {
                    var customRule = new AdsBusUniqueInputVarValidationRule();
                    customRule.DataSource = model.DataSource;
                    customRule.Current = model.Physical;

                    binding.ValidationRules.Add(customRule);
                }
            }

            expression.UpdateTarget();
        }

        /// <summary>
        /// Shared version for the address-space boxes, where the rule instance also gets the given
        /// PropertyType. The TextChanged handler is hooked up only in the branch that adds the
        /// rule, so repeated DataContext changes neither stack rules nor subscribe the handler
        /// twice. Example: called with TextBoxIndexGroup and PropertyType.IndexGroup, that box's
        /// binding gains one rule with Property set to IndexGroup.
        /// </summary>
        private void UpdateAddressSpaceValidationRules(TextBox target, AdsBusAddressSpaceValidationRule.PropertyType propertyType)
        {
            var model = (AdsBusDetailsViewModel)DataContext;

            var expression = BindingOperations.GetBindingExpressionBase(target, TextBox.TextProperty);
            if (expression is BindingExpression)
            {
                var binding = ((BindingExpression)expression).ParentBinding;

                if (binding.ValidationRules.OfType<AdsBusAddressSpaceValidationRule>().Count() == 0)
                {
                    var customRule = new AdsBusAddressSpaceValidationRule();
                    customRule.DataSource = model.DataSource;
                    customRule.Current = model.Physical;
                    customRule.Property = propertyType;

                    binding.ValidationRules.Add(customRule);

                    target.TextChanged += target_TextChanged;
                }
            }

            expression.UpdateTarget();
        }

        /// <summary>
        /// When one address-space box changes, the other three are revalidated, so their error
        /// states are recomputed after any one of them is edited; the sender is skipped.
        /// ValidateWithoutUpdate runs the rules on the current text without writing to the source.
        /// The work is queued at Background priority so it runs after the current change is
        /// processed, and it is skipped when there is no Application instance. Example: typing in
        /// TextBoxOffset rechecks AdsPort, BufferCapacity and IndexGroup.
        /// </summary>
        private void target_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Application.Current != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (sender != TextBoxAdsPort)
                        {
                            var expression = BindingOperations.GetBindingExpressionBase(TextBoxAdsPort, TextBox.TextProperty);
                            expression.ValidateWithoutUpdate();
                        }

                        if (sender != TextBoxBufferCapacity)
                        {
                            var expression = BindingOperations.GetBindingExpressionBase(TextBoxBufferCapacity, TextBox.TextProperty);
                            expression.ValidateWithoutUpdate();
                        }

                        if (sender != TextBoxIndexGroup)
                        {
                            var expression = BindingOperations.GetBindingExpressionBase(TextBoxIndexGroup, TextBox.TextProperty);
                            expression.ValidateWithoutUpdate();
                        }

                        if (sender != TextBoxOffset)
                        {
                            var expression = BindingOperations.GetBindingExpressionBase(TextBoxOffset, TextBox.TextProperty);
                            expression.ValidateWithoutUpdate();
                        }                        
                    }), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Handles validation error notifications. Added raises the count, any other action lowers
        /// it, and HasValidationErrors is true while the count is above zero. Example: two errors
        /// added and one removed leave a count of 1, so HasValidationErrors stays true.
        /// </summary>
        private void This_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                _numberOfValidationErrors++;
            }
            else
            {
                _numberOfValidationErrors--;
            }

            if (DataContext != null && DataContext is AdsBusDetailsViewModel)
            {
                ((AdsBusDetailsViewModel)DataContext).HasValidationErrors = (_numberOfValidationErrors > 0);
            }
        }

        /// <summary>
        /// Deferred to Background priority so it runs after higher-priority dispatcher work such as
        /// data binding and rendering, and not at all without an Application instance. It then
        /// calls ValidationHelper.IsValid on the view, focuses the name box and refreshes command
        /// bindings.
        /// </summary>
        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ValidationHelper.IsValid(this);
 
                        TextBoxName.Focus();
                        BindingHelper.UpdateCommandBindings();
                    }), DispatcherPriority.Background);
            }
        }

        #endregion

        #region fields

        /// <summary>
        /// Running count of current validation errors in this view, changed only by This_Error.
        /// </summary>
        private int _numberOfValidationErrors;

        #endregion

    }
}
