/*
 * Code-behind of a WPF dialog for editing one application formula in a touch-friendly way. The
 * constructor wires the view model, fills the name context used for validation, builds the panel
 * of variable buttons and starts a background pass that caches, per application formula type, the
 * variables that may appear in an expression. Each rebuild of the panel adds the formula-name
 * buttons at once and then fetches the type-specific variables on a second worker, adding their
 * buttons when it completes. Both workers share the per-type cache under lock(this), and the
 * operator and variable buttons edit the expression text around its caret or selection.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.DigitalInputVariables;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.UserControls;
using Cynerix.MultilabGlobal.Wpf.Client.Validation;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.iM2.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for WindowApplicationFormula.xaml
    /// </summary>
    public partial class WindowApplicationFormula : WindowBase
    {

        #region fields
        /// <summary>
        /// View model for the formula being edited, and the data context of the window; its
        /// OwnerModel is cast to ModelApplicationFormulas throughout.
        /// </summary>
        private ViewModelEditApplicationFormula _viewModel;
        /// <summary>
        /// Set when a panel rebuild starts and cleared in the reload worker's completion handler;
        /// requests that arrive in between are dropped, not queued.
        /// </summary>
        private volatile bool _reloadInProgress = false;
        private System.ComponentModel.BackgroundWorker _reloadWorker = null;
        /// <summary>
        /// Null once the caching pass has completed; read and written only under lock(this) so the
        /// close handler never cancels a worker that is being disposed.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _cacheWorker = null;
        /// <summary>
        /// Set by the view model's Closed handler and read after the caching pass, which clears the
        /// cache if the window is closing.
        /// </summary>
        private volatile bool _closing = false;
        private DateTime TouchPressCounter;
        /// <summary>
        /// Maps an application formula type id to its variable list; filled by both workers and
        /// always accessed under lock(this).
        /// </summary>
        private Dictionary<int, List<DisplayVariableType>> _applicationEvaluationsCache = new Dictionary<int, List<DisplayVariableType>>();
        #endregion


        #region constructors
        public WindowApplicationFormula(ApplicationFormula formula, object ownerModel, bool EnablePartialEditing = false)
        {
            //since only one instance of editing ModelApplicationFormulas is available
            //we cannot reuse WindowFormulaEditor for each application formula
            _viewModel = new ViewModelEditApplicationFormula(formula, ownerModel);
            // The lock pairs with the one in the cache worker's completion handler, which nulls
            // the field. DialogResult is assigned only when nothing set it earlier, so a value
            // already set by Save or Undo is kept.
            _viewModel.Closed += delegate(bool r)
            {
                _closing = true;

                lock (this)
                {
                    if (_cacheWorker != null)
                        _cacheWorker.CancelAsync();
                }
                (_viewModel.OwnerModel as ModelApplicationFormulas).SelectedAppliationFormula.PropertyChanged -= SelectedAppliationFormula_PropertyChanged;
                if (!this.DialogResult.HasValue) 
                    this.DialogResult = r;
            };

            (_viewModel.OwnerModel as ModelApplicationFormulas).SelectedAppliationFormula.PropertyChanged += SelectedAppliationFormula_PropertyChanged;

            // Must run before any named control is used below.
            InitializeComponent();
            // The names context gets one entry per formula, mapping its Name to its display name
            // and application type id.
            FormulaNamesContext.ModelApplicationFormulas = (ownerModel as ModelApplicationFormulas);

            //for validation purposes
            FormulaNamesContext.ModelNamesContext =
                (ownerModel as ModelApplicationFormulas).ApplicationFormulas.Select(
                x => new KeyValuePair<string, FormulaDisplayEntity>(x.Name, new FormulaDisplayEntity(x.DisplayName, x.Application.ApplicationFormulaTypeId))).ToList();

            // First rebuild of the variable panel, started before the caching pass so its own
            // worker fills the entry for the selected type if it is missing.
            ReloadAppTypeSpecificFormulaVariables();
            this.popUpNavigationArrows.Target = this.textBoxExpression;
            this.popUpNavigationArrows.Visibility = Visibility.Collapsed;

            //disable editing primary formula attributes
            if (EnablePartialEditing)
            {
                this.FormulaNameTextBox.IsEnabled = false;
                this.ComboBoxApplication.IsEnabled = false;
                // The expression tab can no longer receive mouse input, while the name and
                // application selector are disabled.
                this.TabItemExpression.IsHitTestVisible = false;
            }

            this.DataContext = this._viewModel;

            // Started last, after the reload worker is already running; both may add entries to
            // the cache, and whichever adds a type id first wins.
            CacheApplicationEvaluations();
        }

        /// <summary>
        /// Renaming the selected formula rebuilds the variable panel; other property changes are
        /// ignored.
        /// </summary>
        void SelectedAppliationFormula_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
                this.ReloadAppTypeSpecificFormulaVariables();
        }

        /// <summary>
        /// Process general and application specific variables in background thread 
        /// </summary>
        private void CacheApplicationEvaluations()
        {
            _cacheWorker = new System.ComponentModel.BackgroundWorker();
            _cacheWorker.WorkerSupportsCancellation = true;
            _cacheWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(_cacheWorker_DoWork);
            _cacheWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(_cacheWorker_RunWorkerCompleted);
            // The list of all application types is the worker argument; DoWork caches nothing if
            // it is not a List<ApplicationFormulaType>.
            _cacheWorker.RunWorkerAsync(_viewModel.AllApplicationTypes);
        }

        /// <summary>
        /// Runs after the caching pass ends, whether it finished, was cancelled or failed. If the
        /// window was closing by then, the cached lists are discarded.
        /// </summary>
        void _cacheWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            lock (this)
            {
                if (_cacheWorker != null)
                    _cacheWorker.Dispose();
                _cacheWorker = null;

                if (_closing)
                    _applicationEvaluationsCache.Clear();
            }
        }

        /// <summary>
        /// Runs on a worker thread. The lock is taken per type rather than for the whole loop, so
        /// the reload worker can insert or read an entry between two types.
        /// </summary>
        void _cacheWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            //app formula dependend
            var appTypes = e.Argument as List<ApplicationFormulaType>;
            if (appTypes != null)
            {
                //we have to recreate because it could change in the mean time
                var settingsDetails = App.Current.Properties["SettingDetails"] as SettingsDetails;

                foreach (var appType in appTypes)
                {
                    // Cancellation is checked before each type; setting e.Cancel marks the run as
                    // cancelled for the completion handler.
                    if (_cacheWorker.CancellationPending || e.Cancel)
                    {
                        e.Cancel = true;
                        break;
                    }

                    lock (this)
                    {
                        // Types already cached, for example by a reload that ran first, are
                        // skipped so Add never meets a duplicate key.
                        if (!_applicationEvaluationsCache.ContainsKey(appType.ApplicationFormulaTypeId))
                        {
                            //here we exclude non-formula variables (from general Evaluation specifically)
                            var screenVariables = Utils.GetAvailableValuesByApplicationFormulaTypeId(settingsDetails, appType.ApplicationFormulaTypeId)
                                .Where(x => !x.IsFormulaType).ToList();
                            _applicationEvaluationsCache.Add(appType.ApplicationFormulaTypeId, screenVariables);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the panel, adds one button per formula name right away, then hands the selected
        /// type id to a worker for the type-specific variables. The settings and type id are read
        /// here on the UI thread and passed in ReloadWorkerData.
        /// </summary>
        private void ReloadAppTypeSpecificFormulaVariables()
        {
            if (!_reloadInProgress)
            {
                _reloadInProgress = true;

                this.VariablesPanel.Children.Clear();

                //non-app dependend
                foreach (var item in FormulaNamesContext.AppTypeFormulas)
                {
                    var newItem = new Button();
                    // NaN lets the button size to its content, with 90 as the lower bound.
                    newItem.Width = Double.NaN;
                    newItem.MinWidth = 90;
                    newItem.Content = item;
                    newItem.Style = this.FindResource("VariableButton") as Style;
                    this.VariablesPanel.Children.Add(newItem);
                }

                //app formula dependend
                _reloadWorker = new System.ComponentModel.BackgroundWorker();
                _reloadWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(_reloadWorker_DoWork);
                _reloadWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(_reloadWorker_RunWorkerCompleted);
                _reloadWorker.RunWorkerAsync(new ReloadWorkerData() { SettingsDetails = App.Current.Properties["SettingDetails"] as SettingsDetails,
                    ApplicationFormulaTypeId = (_viewModel.OwnerModel as ModelApplicationFormulas).SelectedAppliationFormula.Application.ApplicationFormulaTypeId });
            }
        }

        /// <summary>
        /// Runs on the UI thread. Appends one button per variable, sorted by UniqueName, after the
        /// formula-name buttons added earlier. Then it clears the in-progress flag, which allows
        /// the next rebuild.
        /// </summary>
        void _reloadWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            _reloadWorker.Dispose();
            _reloadWorker = null;
            // Null when the worker received no ReloadWorkerData and so set no result.
            var result = e.Result as List<DisplayVariableType>;
            if (result != null)
            {
                //We omit the formula results here because the formulas are ordered by alphabet in the combobox. 
                //Storing them on their rightful place would also be possible but complex, as later the selected index is 
                //disregarded and they would be simply appended at the end
                foreach (var item in result.OrderBy(i=>i.UniqueName))
                {
                    var newItem = new Button();
                    newItem.Content = item.UniqueName;
                    newItem.MinWidth = 90;
                    newItem.Width = Double.NaN;
                    newItem.Style = this.FindResource("VariableButton") as Style;
                    this.VariablesPanel.Children.Add(newItem);
                }
            }

            textBoxExpression.Text = textBoxExpression.Text;
            this.TextBoxDisplayName.Text = this.TextBoxDisplayName.Text;

            _reloadInProgress = false;
        }

        /// <summary>
        /// Returns the cached list for the requested type. Only when the type is not cached yet
        /// does it build the list: screen variables without formula-type entries, plus one entry
        /// per registered digital input key, built from the key with -1 and false. It then stores
        /// that list, so the list handed back is always the instance held in the cache.
        /// </summary>
        private void _reloadWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            //app formula dependend
            var data = e.Argument as ReloadWorkerData;
            if (data != null)
            {
                List<DisplayVariableType> list = null;
                // The whole lookup, build and insert happens under the lock, so the caching pass
                // waits for it and the same type id is never added twice.
                lock (this)
                {
                    //add it in case it is missing (highly unlikely)
                    if (!_applicationEvaluationsCache.ContainsKey(data.ApplicationFormulaTypeId))
                    {
                        //here we exclude non-formula variables (from general Evaluation specifically)
                        list = Utils.GetAvailableValuesByApplicationFormulaTypeId(data.SettingsDetails, data.ApplicationFormulaTypeId)
                            .Where(x => !x.IsFormulaType).ToList();

                        //Registered Input Variables fetching was added due to MGGDEV-871 Bug
                        //Please leave this one here (so they are fetched while screen values are fetched)
                        //Without eager loading they would not be available in the combobox
                        DisplayVariableType[] digitalInputVariables = RegisterInputVariables.Instance.GetAvailableKeys().Select(v => new DisplayVariableType(v, v, -1,false)).ToArray();
                        list.AddRange(digitalInputVariables);

                        _applicationEvaluationsCache.Add(data.ApplicationFormulaTypeId, list);
                    }
                    list = _applicationEvaluationsCache[data.ApplicationFormulaTypeId];
                }

                e.Result = list;
            }
        }

        #region Helper Methods
        /// <summary>
        /// Spreads the free width of the grid evenly over the visible columns that have a header.
        /// Example: a grid 600 wide with visible columns totalling 400 leaves 600 - 400 - 50 = 150,
        /// so each of three header columns grows by 50. A negative remainder shrinks them instead.
        /// </summary>
        public void RecalculateColumnSizes(DataGrid sender)
        {
            // A width of zero means the grid has no rendered size yet, so nothing is resized.
            if (sender.RenderSize.Width == 0) return;

            double totalColumnWidth = 0;
            foreach(var column in sender.Columns.Where(x=>x.Visibility == Visibility.Visible))
            {
                totalColumnWidth += column.ActualWidth;
            }
            double remainingWidth = sender.RenderSize.Width - totalColumnWidth - 50;
            // With no visible header columns this loop never runs, so the division inside it
            // cannot divide by zero.
            foreach (var column in sender.Columns.Where(x => x.Visibility == Visibility.Visible && x.Header != null))
            {
                column.Width = column.ActualWidth + (remainingWidth / sender.Columns.Where(x => x.Visibility == Visibility.Visible && x.Header != null).Count());
            }
        }
        #endregion
        #endregion

        #region eventhandlers

        private void DataGridFormulas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RecalculateColumnSizes(sender as DataGrid);
        }

        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            // Because DialogResult is set before Close, the Closed handler keeps this value
            // instead of its own.
            this.DialogResult = false;
            this.Close();
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model's HasChanges is cleared only after the assignments here, so changes
            // they cause are not left flagged as edits.
            this.FormulaNameTextBox.Text = this.FormulaNameTextBox.Text;
            this.TextBoxDisplayName.Text = this.TextBoxDisplayName.Text;
            if (_viewModel.Formula.Application == null)
                this.ComboBoxApplication.SelectedIndex = 0;
            _viewModel.Formula.HasChanges = false;
            
            var formulasUsingTheName = string.Empty;
            // Collects every formula whose expression contains this formula's name in brackets.
            // Example: for the name A, the expressions holding "[A]" from formulas F1 and F2 build
            // " F1, F2," and the trim gives " F1, F2". If any are found, the application selector
            // is locked with an explanation.
            foreach (var formula in FormulaNamesContext.ModelApplicationFormulas.ApplicationFormulas.Where(x => x.Expression.Contains("[" + _viewModel.Formula.Name + "]")))
            {
                formulasUsingTheName = formulasUsingTheName + " " + formula.Name + ",";
            }
            if (formulasUsingTheName.Length > 0)
            {
                formulasUsingTheName = formulasUsingTheName.TrimEnd(new char[] { ',' });
                this.TextBoxDisabledFormulaAppType.Text = LocalizationManager.GetTranslatedText("Cannotchangeapplicationtypebecauseitisusedbythefollowingformulas") + " :" + formulasUsingTheName;
                this.ComboBoxApplication.IsEnabled = false;
            }
        }

        private void ButtonStep1_Click(object sender, RoutedEventArgs e)
        {
            this.MainTabControl.SelectedIndex = 1;
        }

        /// <summary>
        /// Wraps the button text in brackets and inserts it at the caret, leaving any selection in
        /// place. Example: "Temp" at caret 5 inserts "[Temp]" and moves the caret to 11.
        /// </summary>
        private void buttonVariable_Click(object sender, RoutedEventArgs e)
        {
            var variable = "[" + (sender as Button).Content.ToString() + "]";

            var originalIndex = this.textBoxExpression.CaretIndex;

            this.textBoxExpression.Focus();
            this.textBoxExpression.Text = this.textBoxExpression.Text.Insert(originalIndex, variable);
            this.textBoxExpression.CaretIndex = originalIndex + variable.Length;

            this.popUpNavigationArrows.ShowControl();
        }

        /// <summary>
        /// Inserts the operator or function named by the button, or wraps the current selection in
        /// it, then places the caret on the first empty argument. Example: "max" at caret 10 with
        /// no selection inserts "max(,)" and sets the caret to 10 + 6 - 2 = 14, just after "(".
        /// With "x" selected at 10 it inserts "max(x,)" and the caret lands before ")".
        /// </summary>
        private void buttonMathOperators_Click(object sender, RoutedEventArgs e)
        {
            string op;
            int newCaretIndex;

            int originalIndex = this.textBoxExpression.CaretIndex;
            // Lower-casing is only for matching, so "AND" and "and" share a case; the inserted
            // text keeps the button's original casing.
            switch ((sender as Button).Content.ToString().ToLower())
            {
                case "+":
                case "-":
                case "*":
                case "/":
                case "^":
                case "<":
                case ">":
                case "=":
                case "and":
                case "or":
                case "not":
                case "false":
                    op = (sender as Button).Content.ToString();
                    newCaretIndex = originalIndex + op.Length;
                    break;

                // With no selection, "()" puts the caret between the parentheses; with a selection
                // the result is "(selection)" and the caret moves after it.
                case "()":
                    if (this.textBoxExpression.SelectionLength == 0)
                    {
                        op = (sender as Button).Content.ToString();
                        newCaretIndex = originalIndex + op.Length - 1;
                    }
                    else
                    {
                        op = "(" + this.textBoxExpression.Text.Substring(this.textBoxExpression.SelectionStart, this.textBoxExpression.SelectionLength) + ")";
                        newCaretIndex = this.textBoxExpression.SelectionStart + op.Length;
                    }

                    break;

                case "log":
                case "max":
                case "min":
                case "pow":
                case "round":
                case "avg":
                    if (this.textBoxExpression.SelectionLength == 0)
                    {
                        op = (sender as Button).Content.ToString() + "(,)";
                        newCaretIndex = originalIndex + op.Length - 2;
                    }
                    else
                    {
                        op = (sender as Button).Content.ToString() + "(" + this.textBoxExpression.Text.Substring(this.textBoxExpression.SelectionStart, this.textBoxExpression.SelectionLength) + ",)";
                        newCaretIndex = this.textBoxExpression.SelectionStart + op.Length - 1;
                    }

                    break;

                // "if" gets three empty argument slots; the caret goes after "(" with no
                // selection, or after the wrapped selection's comma.
                case "if":
                    if (this.textBoxExpression.SelectionLength == 0)
                    {
                        op = (sender as Button).Content.ToString() + "(,,)";
                        newCaretIndex = originalIndex + op.Length - 3;
                    }
                    else
                    {
                        op = (sender as Button).Content.ToString() + "(" + this.textBoxExpression.Text.Substring(this.textBoxExpression.SelectionStart, this.textBoxExpression.SelectionLength) + ",,)";
                        newCaretIndex = this.textBoxExpression.SelectionStart + op.Length - 2;
                    }
                    break;

                // Any other button text is treated as a one-argument function, for example "abs"
                // becomes "abs()" with the caret inside.
                default:
                    if (this.textBoxExpression.SelectionLength == 0)
                    {
                        op = (sender as Button).Content.ToString() + "()";
                        newCaretIndex = originalIndex + op.Length - 1;
                    }
                    else
                    {
                        op = (sender as Button).Content.ToString() + "(" + this.textBoxExpression.Text.Substring(this.textBoxExpression.SelectionStart, this.textBoxExpression.SelectionLength) + ")";
                        newCaretIndex = this.textBoxExpression.SelectionStart + op.Length;
                    }
                    break;
            }
            this.popUpNavigationArrows.ShowControl();

            this.textBoxExpression.Focus();
            // A selection is replaced: it is removed, then the built text goes in at its start.
            // Without a selection the text is only inserted at the caret.
            if (this.textBoxExpression.SelectionLength != 0)
            {
                originalIndex = this.textBoxExpression.SelectionStart;
                this.textBoxExpression.Text = this.textBoxExpression.Text.Remove(this.textBoxExpression.SelectionStart, this.textBoxExpression.SelectionLength).Insert(originalIndex, op);
            }
            else
            {
                this.textBoxExpression.Text = this.textBoxExpression.Text.Insert(originalIndex, op);
            }

            this.textBoxExpression.CaretIndex = newCaretIndex;
        }

        /// <summary>
        /// A different application type needs its own variable buttons; the call does nothing while
        /// a rebuild is still running.
        /// </summary>
        private void ComboBoxApplication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReloadAppTypeSpecificFormulaVariables();
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            this.MainTabControl.SelectedIndex = 0;
        }

        private void textBoxExpression_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TouchPressCounter = DateTime.Now;
        }

        /// <summary>
        /// The navigation-arrow popup is only shown on mouse up when no keyboard is available.
        /// </summary>
        private void textBoxExpression_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!Utils.HasKeyboardAvailable)
            {
                this.popUpNavigationArrows.ShowControl();
            }
        }

        /// <summary>
        /// Another rebuild request; it is skipped if the constructor's rebuild has not completed
        /// yet.
        /// </summary>
        private void VariablesPanel_Loaded(object sender, RoutedEventArgs e)
        {
            this.ReloadAppTypeSpecificFormulaVariables();
        }

        /// <summary>
        /// Shows the clicked text in an error dialog with a single OK button and a hand icon.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowGeneralConfirmation.Show((sender as TextBlock).Text, LocalizationManager.GetTranslatedText("Error"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, null);
        }

        #endregion
        #region private classes

        /// <summary>
        /// Carries the values read on the UI thread into the reload worker, so the worker reads
        /// neither App.Current nor the view model.
        /// </summary>
        sealed class ReloadWorkerData
        {
            internal SettingsDetails SettingsDetails { get; set; }
            internal int ApplicationFormulaTypeId { get; set; }
        }

        #endregion
    }
}
