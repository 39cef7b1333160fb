/*
 * Code-behind for the HMS EtherNet/IP details form. When an HmsEtherNetIpDetailsViewModel becomes
 * the DataContext, it attaches a SerialUniqueHostPortValidationRule, seeded with the model's
 * DataSource and Physical, to the binding of the COM port combo box's SelectedItem. Validation
 * errors are counted and copied into the view model's HasValidationErrors. On load, the view
 * validates, focuses the name box and refreshes command bindings at Background priority.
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
    /// Interaction logic for HmsEtherNetIpDetailsView.xaml
    /// </summary>
    public partial class HmsEtherNetIpDetailsView : UserControl
    {
        #region constructors

        public HmsEtherNetIpDetailsView()
        {
            InitializeComponent();

            DataContextChanged += HmsEtherNetIpDetailsView_DataContextChanged;
        }

        #endregion

        #region methods

        private void HmsEtherNetIpDetailsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null && DataContext is HmsEtherNetIpDetailsViewModel)
            {
                UpdateComPortValidationRules();
            }
        }

        /// <summary>
        /// The rule goes on SelectedItem rather than on text, so it checks the chosen port entry.
        /// The OfType check prevents a second rule when the DataContext changes again, and
        /// UpdateTarget then refreshes the selection from the source.
        /// </summary>
        private void UpdateComPortValidationRules()
        {
            var model = (HmsEtherNetIpDetailsViewModel)DataContext;

            var expression = BindingOperations.GetBindingExpressionBase(ComboBoxComPorts, Selector.SelectedItemProperty);
            if (expression is BindingExpression)
            {
                var binding = ((BindingExpression)expression).ParentBinding;

                if (binding.ValidationRules.OfType<SerialUniqueHostPortValidationRule>().Count() == 0)
                {
                    var customRule = new SerialUniqueHostPortValidationRule();
                    customRule.DataSource = model.DataSource;
                    customRule.Current = model.Physical;

                    binding.ValidationRules.Add(customRule);
                }
            }

            expression.UpdateTarget();
        }

        /// <summary>
        /// Same counting as the ADS view: Added raises the count, any other action lowers it, and
        /// HasValidationErrors is true while the count is positive.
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

            if (DataContext != null && DataContext is HmsEtherNetIpDetailsViewModel)
            {
                ((HmsEtherNetIpDetailsViewModel)DataContext).HasValidationErrors = (_numberOfValidationErrors > 0);
            }
        }

        /// <summary>
        /// Runs after higher-priority dispatcher work, and not at all without an Application
        /// instance.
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

        private int _numberOfValidationErrors;

        #endregion

    }
}
