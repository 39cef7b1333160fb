/*
 * Lets the user edit one ApplicationFormula and try its expression. TestExpressionCommand turns
 * the formula's test parameters into a dictionary and evaluates Formula.Expression against it. It
 * writes either the formatted value or a translated error text into Formula.TestResult, so a
 * failed test never throws to the caller. CloseCommand raises the inherited Closed event. The
 * constructor stores the formula and owner model and publishes the formula to FormulaNamesContext.
 */
using Cynerix.MultilabGlobal.Expressions;
using Cynerix.MultilabGlobal.Expressions.Extensions;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.Validation;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Resources = Cynerix.MultilabGlobal.Wpf.Client.Properties.Resources;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// Dialog for editing one application formula and trying its expression against the formula's
    /// test parameters.
    /// </summary>
    internal class ViewModelEditApplicationFormula : ViewModelBase
    {
        #region constructors

        public ViewModelEditApplicationFormula(ApplicationFormula formula, object ownerModel)
        {
            OwnerModel = ownerModel;
            Formula = formula;
            // Publishes the formula being edited to FormulaNamesContext before the dialog is used.
            FormulaNamesContext.CurrentEditedFormula = formula;
        }

        #endregion

        #region properties

        /// <summary>
        /// The setter replaces the edited formula without notifying bindings and without updating
        /// FormulaNamesContext, which keeps the instance passed to the constructor.
        /// </summary>
        public ApplicationFormula Formula { get; set; }

        public List<ApplicationFormulaType> AllApplicationTypes
        {
            // Each read goes to ServiceCache; this view model keeps no list of its own.
            get { return ServiceCache.CurrentApplicationFormulaTypes; }
        }

        #endregion

        #region ICommand
        private ICommand _closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                // Closing always reports false as the dialog result.
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<object>(
                        o => { OnClosed(o, false); }, //Execute
                        o => true);
                return _closeCommand;
            }
        }
        #endregion

        private ICommand _testExpressionCommand;

        public ICommand TestExpressionCommand
        {
            get
            {
                if (_testExpressionCommand == null)
                {
                    _testExpressionCommand = new RelayCommand<object>(
                      o => { TestExpression(o); });
                }
                return _testExpressionCommand;
            }
        }

        #region methods
        /// <summary>
        /// The command parameter o is not used. The catch clauses are tried in order, so the
        /// specific types below win over the general Exception clause at the end.
        /// </summary>
        private void TestExpression(object o)
        {
            try
            {                
                double testResult;

                // A false return is turned into an exception, so the final catch writes
                // Resources.Conditionreturnedfalse as the test result.
                if (!Formula.Expression.EvaluateExpression(Utils.ConvertTestParameterListToDictionary(Formula.TestParameters.ToList()), out testResult))
                    throw new Exception(Resources.Conditionreturnedfalse);

                // The value is formatted with the formula's own Precision.
                Formula.TestResult = testResult.DoubleToText(Formula.Precision);
            }
            catch (OverflowException)
            {
                // Each known exception type replaces the test result with a fixed translated text,
                // and the exception's own message is dropped.
                Formula.TestResult = Resources.Overflowdetected;
            }
            catch (DivideByZeroException)
            {
                Formula.TestResult = Resources.Divisionbyzeroisnotallowed;
            }
            catch (FormatException)
            {
                Formula.TestResult = Resources.Invalidformat;
            }
            catch (InvalidCastException)
            {
                Formula.TestResult = Resources.Unabletocastvariables;
            }
            catch (OutOfMemoryException)
            {
                Formula.TestResult = Resources.Insufficientmemory;
            }
            catch (EvaluationException ee)
            {
                // The evaluator's own message is appended to the translated prefix.
                Formula.TestResult = Resources.Evaluationfailure + ee.Message;
            }
            catch (Exception exception)
            {
                // Any other exception type raised inside the try, from the conversion or the
                // evaluation, shows its untranslated message.
                Formula.TestResult = exception.Message;
            }
        }

        private void OnClosed(object o, bool dialogResult)
        {
            // Copies the delegate to a local, so a handler removed between the null check and the
            // call cannot cause a null call.
            var handler = Closed;
            if (handler != null)
            {
                // Only the dialog result is passed on; the sender o is not forwarded.
                handler(dialogResult);
            }
        }

        #endregion

    }
}
