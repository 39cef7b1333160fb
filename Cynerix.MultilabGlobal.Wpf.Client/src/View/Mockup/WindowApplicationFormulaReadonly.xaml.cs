/*
 * Code-behind for a dialog that edits or shows one application formula. The constructor binds a
 * ViewModelEditApplicationFormula as data context, fills the validation context with the owner's
 * formula names, and can lock the name and application fields. The two buttons end the dialog with
 * true or false, and the view model's Closed event does the same unless a result is already set.
 * Grid resizing spreads spare width over the headed columns, and loading refreshes the text
 * bindings and clears HasChanges.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for WindowApplicationFormulaReadonly.xaml
    /// </summary>
    public partial class WindowApplicationFormulaReadonly : WindowBase
    {
        private ViewModelEditApplicationFormula _viewModel;
        private DateTime TouchPressCounter;

        /// <param name="formula">If create new Application formula, <see langword="null"/></param>
        /// <param name="ownerModel">Model.ModelApplicationFormulas</param>
        public WindowApplicationFormulaReadonly(ApplicationFormula formula, object ownerModel, bool EnablePartialEditing = false)
        {
            // The formula argument may be null, in which case the view model works on a new
            // formula; the Closed handler below only sets DialogResult when no button has set it
            // already.
            _viewModel = new ViewModelEditApplicationFormula(formula, ownerModel);
            // Connect view model closed event to close window
            _viewModel.Closed += r => { if (!DialogResult.HasValue) DialogResult = r; };

            // Must run before the named controls FormulaNameTextBox and ComboBoxApplication are
            // touched further down.
            InitializeComponent();

            // Initialisiere context fuer Validierung
            Validation.FormulaNamesContext.ModelApplicationFormulas = ownerModel as Model.ModelApplicationFormulas;
            // ownerModel must be a Model.ModelApplicationFormulas, otherwise the as-cast yields
            // null and this line throws; every listed formula also needs a non-null Application to
            // supply its type id.
            Validation.FormulaNamesContext.ModelNamesContext = (ownerModel as Model.ModelApplicationFormulas).ApplicationFormulas.Select(x => new System.Collections.Generic.KeyValuePair<string, Validation.FormulaDisplayEntity>(x.Name, new Validation.FormulaDisplayEntity(x.DisplayName, x.Application.ApplicationFormulaTypeId))).ToList();

            // Partial editing keeps the name and application fixed while other fields stay
            // editable.
            if (EnablePartialEditing)
            {
                FormulaNameTextBox.IsEnabled = false;
                ComboBoxApplication.IsEnabled = false;
            }

            DataContext = _viewModel;
        }

        /// <summary>
        /// Spreads the difference between the grid's rendered width, minus a 50 unit margin, and
        /// the visible columns' total width evenly over the visible columns that have a header;
        /// headerless columns count as used width but keep their size.
        /// </summary>
        public void RecalculateColumnSizes(DataGrid sender)
        {
            // A grid that is not rendered yet has width 0 and is left alone.
            if (sender.RenderSize.Width == 0) { return; }
            double currentWidth = 0;
            foreach (DataGridColumn c in sender.Columns.Where(x => x.Visibility == Visibility.Visible))
            {
                currentWidth += c.ActualWidth;
            }

            // Example: grid 650, visible columns 100, 200, 100 give 650 - 400 - 50 = 200; a
            // negative result shrinks columns instead.
            double noSpaceColumnsAvailableWidth = sender.RenderSize.Width - currentWidth - 50;
            foreach (DataGridColumn column in sender.Columns.Where(x => x.Visibility == Visibility.Visible && x.Header != null))
            {
                // With three headed columns each grows by 200 / 3, about 66.7; if no column has a
                // header the loop never runs, so no division by zero occurs.
                column.Width = new DataGridLength(column.ActualWidth + noSpaceColumnsAvailableWidth / sender.Columns.Where(x => x.Visibility == Visibility.Visible && x.Header != null).Count());
            }
        }

        private void DataGridFormulas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RecalculateColumnSizes(sender as DataGrid);
        }

        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Neu einfuegen der Binding, da sie beim ersten Laden, falls Validierungsfehler auftrat, verlorengeht
            FormulaNameTextBox.Text = FormulaNameTextBox.Text;
            TextBoxDisplayName.Text = TextBoxDisplayName.Text;
            // A formula without an application gets the first combo entry as its default.
            if (_viewModel.Formula.Application == null) ComboBoxApplication.SelectedIndex = 0;

            // Comes after the reassignments and default selection above, so any change flag they
            // raise is cleared and the window opens with HasChanges false.
            _viewModel.Formula.HasChanges = false;
        }
    }
}
