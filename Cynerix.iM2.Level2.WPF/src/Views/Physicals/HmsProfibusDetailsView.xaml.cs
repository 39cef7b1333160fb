/*
 * When the data context becomes an HmsProfibusDetailsViewModel, the view adds uniqueness
 * validation rules to two bindings: the node-id text box binding and the COM-port combo box
 * binding. Each rule is given the view model's DataSource and Physical, and then the control's
 * target is refreshed. Validation error events raise or lower a counter, and the result is
 * published to the view model's HasValidationErrors flag. On load, a background-priority
 * dispatcher callback validates the view, focuses the name box and refreshes command bindings.
 */
#region namespaces

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Helpers;
using Cynerix.iM2.Level2.WPF.ValidationRules;

#endregion

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    /// <summary>
    /// Interaction logic for HmsProfibusDetailsView.xaml
    /// </summary>
    public partial class HmsProfibusDetailsView
    {
        #region - Constructor -

        public HmsProfibusDetailsView()
        {
            InitializeComponent();
            // The rules need the view model's DataSource and Physical, so they are attached when
            // the data context arrives or changes, not in the constructor.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(HmsProfibusDetailsView_DataContextChanged);
        }

        #endregion - Constructor -

        #region - Event Handlers -

        /// <summary>
        /// Running count of active validation errors, and the only input to HasValidationErrors.
        /// </summary>
        private int _numberOfValidationErrors;

        private void HmsProfibusDetailsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null data context or one of another type leaves the bindings without the rules.
            if (this.DataContext != null && this.DataContext is HmsProfibusDetailsViewModel)
            {
                UpdateNodeIdValidationRules();
                UpdateComPortValidationRules();
            }
        }

        private void UpdateNodeIdValidationRules()
        {
            HmsProfibusDetailsViewModel vm = (HmsProfibusDetailsViewModel)this.DataContext;

            // Only a plain BindingExpression exposes ParentBinding, so multi or priority binding
            // expressions get no rule here.
            BindingExpressionBase beb = BindingOperations.GetBindingExpressionBase(TextBoxNodeId, TextBox.TextProperty);
            if (beb is BindingExpression)
            {
                Binding b = ((BindingExpression)beb).ParentBinding;
                // The type check stops a second rule from being added when the data context
                // changes again; a rule already present keeps the DataSource and Current it was
                // given first.
                if (b.ValidationRules.OfType<HmsProfibusUniqueNodeIdValidationRule>().Count() == 0)
                {
                    HmsProfibusUniqueNodeIdValidationRule rule = new HmsProfibusUniqueNodeIdValidationRule();
                    rule.DataSource = vm.DataSource;
                    rule.Current = vm.Physical;
                    b.ValidationRules.Add(rule);
                }
            }
            // Pushes the current source value back into the text box after the rule set may have
            // changed.
            beb.UpdateTarget();
        }

        private void UpdateComPortValidationRules()
        {
            HmsProfibusDetailsViewModel vm = (HmsProfibusDetailsViewModel)this.DataContext;

            // Same pattern as the node id, applied to the combo box's SelectedItem binding.
            BindingExpressionBase beb = BindingOperations.GetBindingExpressionBase(ComboBoxComPorts, Selector.SelectedItemProperty);
            if (beb is BindingExpression)
            {
                Binding b = ((BindingExpression)beb).ParentBinding;
                if (b.ValidationRules.OfType<SerialUniqueHostPortValidationRule>().Count() == 0)
                {
                    SerialUniqueHostPortValidationRule rule = new SerialUniqueHostPortValidationRule();
                    rule.DataSource = vm.DataSource;
                    rule.Current = vm.Physical;
                    b.ValidationRules.Add(rule);
                }
            }
            beb.UpdateTarget();
        }

        /// <summary>
        /// Any action other than Added decrements; for example, two additions and one removal leave
        /// the count at 1, so the flag stays true.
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

            if (this.DataContext != null && this.DataContext is HmsProfibusDetailsViewModel)
            {
                ((HmsProfibusDetailsViewModel)this.DataContext).HasValidationErrors = (_numberOfValidationErrors > 0);
            }
        }

        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current != null)
            {
                // Background priority runs the callback after higher-priority dispatcher work
                // queued during loading; nothing runs when there is no current Application.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The return value is not used here.
                    ValidationHelper.IsValid(this);
                    TextBoxName.Focus();
                    BindingHelper.UpdateCommandBindings();
                }),
                System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        #endregion - Event Handlers -
    }
}
