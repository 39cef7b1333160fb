/*
 * Turns a measurement's evaluated results into calculated results by running the configured
 * formulas through an expression evaluator. DoCalculation may run only after Initialize. It builds
 * one key/value expression list from valid evaluated results, the general digital inputs, the
 * register inputs of Place and each formula not blocked by a failed result, then evaluates that
 * list and maps each outcome to a CalculatedResult state. A formula that depends on a result that
 * is not valid, directly or through other formulas, is not evaluated and is reported as
 * NoCalculation. A list of ids kept across calls stops a result from being returned twice when
 * intermediate calls come before the end-of-measurement call.
 */
using Cynerix.MultilabGlobal.Expressions.Extensions;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using GeneralDataInfo = Cynerix.MultilabGlobal.Service.General.DigitalInputVariables.DigitalInputInfo;
using RegisterDataInfo = Cynerix.MultilabGlobal.Service.General.DigitalInputVariables.RegisterInputVariables;

namespace Cynerix.MultilabGlobal.Service.Components
{
    /// <summary>
    /// This class is used to calculate the formulas after a measurement has been completed.
    /// </summary>
    public class PostCalculator
    {
        /// <summary>
        /// Calculation can be at the end of measurement or intermediate results
        /// </summary>
        public enum CalculationType
        {
            /// <summary>
            /// Calculating final form at the end of measurement
            /// </summary>
            EndOfMeasurement,

            /// <summary>
            /// Calculating intermediate form
            /// </summary>
            Intermediate
        }

        /// <summary>Format used for NumberString members.</summary>
        private static readonly string NumberFormat = "0.0000000000000000";

        /// <summary>Format Provider that is used in various methods to parse numbers, etc.</summary>
        private static readonly IFormatProvider FormatProvider = new CultureInfo("en-US", false);

        /// <summary>
        /// Formula definitions; when null or empty, DoCalculation returns an empty list without
        /// evaluating anything.
        /// </summary>
        private List<Formula> _formulas;

        /// <summary>
        /// Set only by Initialize; DoCalculation throws NotProperlyInitializedException while it is
        /// false.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Valid entries become numeric inputs to the evaluator, while the others mark which
        /// formulas cannot be calculated.
        /// </summary>
        private List<EvaluatedResult> _evaluatedResults = new List<EvaluatedResult>();
        /// <summary>
        /// Evaluation type ids in display order; a formula's DisplayPosition is the index of its id
        /// in this list.
        /// </summary>
        private List<int> _displayPositions = new List<int>();
        /// <summary>
        /// Evaluation type ids already returned by DoCalculation on this instance; the list only
        /// grows, and Initialize does not clear it.
        /// </summary>
        private List<int> _alreadyCalculatedExpressions = new List<int>();

        /// <summary>
        /// Gets the evaluated results.
        /// </summary>
        /// <value>
        /// The evaluated results.
        /// </value>
        public List<EvaluatedResult> EvaluatedResults
        {
            get
            {
                // The list itself is returned, so callers add evaluated results to it directly
                // before calling DoCalculation.
                return _evaluatedResults;
            }
        }

        /// <summary>
        /// Gets or sets the formulas.
        /// </summary>
        /// <value>
        /// The formulas.
        /// </value>
        public List<Formula> Formulas
        {
            get
            {
                return _formulas;
            }

            set
            {
                _formulas = value;
            }
        }

        /// <summary>
        /// List of DataListDisplayPosition from formula
        /// </summary>
        public List<int> DisplayPositions
        {
            get
            {
                return _displayPositions;
            }

            set
            {
                _displayPositions = value;
            }
        }

        /// <summary>
        /// Gets or sets the place.
        /// </summary>
        /// <value>
        /// The place.
        /// </value>
        public Places Place { get; set; }

        /// <summary>
        /// If true calculation has to be done
        /// </summary>
        /// <returns>true if calculations should be calculated.false otherwise. </returns>
        private bool ShouldCalculate()
        {
            return (_formulas != null && _formulas.Count > 0);
        }

        /// <summary>
        /// Returns true if arg is in calculation
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns>true if argument should be calculated, false otherwwise. </returns>
        public bool IsCalculation(string arg)
        {
            // A name counts as a calculation if any formula's evaluation type matches it, either
            // by name or by its id as text, so a parameter can refer to a formula either way.
            return (Formulas.FindAll(f => (f.EvaluationType.Name == arg || f.EvaluationType.EvaluationTypeId.ToString() == arg))).Count > 0;
        }

        /// <summary>
        /// Get all dependent Formulas
        /// </summary>
        /// <param name="evResults">List of EvaluatedReults.</param>
        /// <returns>Dependent formulas.</returns>
        private List<Formula> GetDependentFormulas(List<EvaluatedResult> evResults)
        {
            // Called with results that are not valid, to find the formulas that cannot be
            // calculated because they use such a result.
            var evaluator = new ExpressionEvaluator();
            List<Formula> depFormulas = new List<Formula>();
            foreach (EvaluatedResult evr in evResults)
            {
                foreach (Formula f in _formulas)
                {
                    string[] parameters = evaluator.ParseParameters(new KeyValuePair<string, string>("#", f.FormulaString));
                    foreach (string param in parameters)
                    {
                        // A parameter refers to a result either by evaluation type name or by the
                        // text of its id.
                        if (evr.EvaluationType.Name == param || evr.EvaluationType.EvaluationTypeId.ToString() == param)
                        {
                            // The formula is taken only when every other parameter is a formula or
                            // is present in EvaluatedResults; a formula that also needs an input
                            // found in neither place is not added here.
                            if (parameters.Where(a => (a != param) && !IsCalculation(a) && EvaluatedResults.FindAll(r => r.EvaluationType.Name == a || r.EvaluationType.EvaluationTypeId.ToString() == a).Count <= 0).ToList().Count == 0)
                            {
                                if (!depFormulas.Contains(f))
                                {
                                    depFormulas.Add(f);
                                }
                            }
                        }
                    }
                }
            }

            // Fixed-point loop: each pass adds the formulas that use an already collected formula,
            // so a chain where A uses a failed result, B uses A and C uses B ends with all three.
            // It stops after a pass that adds nothing.
            bool bChanged = true;
            do
            {
                bChanged = false;
                foreach (Formula f in GetDependentFormulas(depFormulas))
                {
                    if (!depFormulas.Contains(f))
                    {
                        bChanged = true;
                        depFormulas.Add(f);
                    }
                }
            }
            while (bChanged);

            return depFormulas;
        }

        /// <summary>
        /// Get dependent formulas for the given formulas.
        /// </summary>
        /// <param name="formulas">The given formulas.</param>
        /// <returns>Dependent formulas.</returns>
        private List<Formula> GetDependentFormulas(List<Formula> formulas)
        {
            var evaluator = new ExpressionEvaluator();
            List<Formula> depFormulas = new List<Formula>();
            // Collects each formula in _formulas whose parameters name one of the given formulas,
            // matched by evaluation type name or by the id as text.
            foreach (Formula dependee in formulas)
            {
                foreach (Formula f in _formulas)
                {
                    foreach (string param in evaluator.ParseParameters(new KeyValuePair<string, string>("#", f.FormulaString)))
                    {
                        if ((!depFormulas.Contains(f) && dependee.EvaluationType.Name == param) || dependee.EvaluationType.EvaluationTypeId.ToString() == param)
                        {
                            depFormulas.Add(f);
                        }
                    }
                }
            }

            return depFormulas;
        }

        /// <summary>
        /// Get independent formula
        /// </summary>
        /// <param name="evResults">List of EvaluatedReults.</param>
        /// <returns>Independent formulas.</returns>
        private List<Formula> GetIndependentFormulas(List<EvaluatedResult> evResults)
        {
            // A copy of all formulas minus those blocked by failed results; only these are sent to
            // the evaluator as expressions.
            List<Formula> indepFormulas = new List<Formula>(_formulas);
            var depForm = GetDependentFormulas(evResults);
            indepFormulas.RemoveAll(f => depForm.Contains(f));
            return indepFormulas;
        }

        /// <summary>
        /// Generates the expressions.
        /// </summary>
        private KeyValuePair<string, string>[] GenerateExpressions()
        {
            List<KeyValuePair<string, string>> expressions = new List<KeyValuePair<string, string>>();

            // Results that are not valid are kept aside here to decide which formulas must be left
            // out.
            var depResults = new List<EvaluatedResult>();
            foreach (EvaluatedResult evr in _evaluatedResults)
            {
                // if evaluation is successful, add to expressions
                if (evr.State == ResultState.Valid)
                {
                    // Keys are evaluation type ids, and the fixed en-US provider keeps the id text
                    // independent of the machine's culture.
                    string evTypeId = evr.EvaluationType.EvaluationTypeId.ToString(FormatProvider);
                    // Values use sixteen fixed decimals in en-US form, so 3.5 becomes
                    // "3.5000000000000000" with a point as decimal separator.
                    string value = evr.Value.ToString(NumberFormat, FormatProvider);
                    var pair = new KeyValuePair<string, string>(evTypeId, value);
                    expressions.Add(pair);
                }
                else
                {
                    // if not, holds them for further processing in calculated results
                    depResults.Add(evr);
                }
            }

            // Each general digital input is added under its own key name, with the same number
            // format.
            GeneralDataInfo.Instance.GetAvailableKeys().ForEach(d => expressions.Add(new KeyValuePair<string, string>(d, GeneralDataInfo.Instance.GetValue(d).ToString(NumberFormat, FormatProvider))));

            // Fill also Digital_Input expressions
            foreach (var registerData in RegisterDataInfo.Instance.GetValues(Place))
            {
                // Only the register inputs of the current Place are added.
                expressions.Add(new KeyValuePair<string, string>(registerData.Name, registerData.Value.ToString(NumberFormat, FormatProvider)));
            }

            // Independent formulas go in as their unevaluated formula text, keyed by evaluation
            // type id, which is the key GenerateCalculatedResults later parses back to find the
            // formula.
            if (_formulas != null)
            {
                // Fill indepedent formulas in the expressions list
                var indep = GetIndependentFormulas(depResults);
                foreach (var formula in indep)
                {
                    string evTypeId = formula.EvaluationTypeId.ToString(FormatProvider);
                    string formString = formula.FormulaString;
                    var pair = new KeyValuePair<string, string>(evTypeId, formString);
                    expressions.Add(pair);
                }
            }

            return expressions.ToArray();
        }

        /// <summary>
        /// Gets the display position for formula.
        /// </summary>
        /// <param name="formula">The formula.</param>
        private int GetDisplayPosition(Formula formula)
        {
            // The position is the index of the formula's id in DisplayPositions. For example, with
            // [12, 7, 30], formula id 7 gives 1, and an id not in the list gives -1.
            return (_displayPositions.Contains(formula.EvaluationTypeId)) ? _displayPositions.IndexOf(formula.EvaluationTypeId) : -1;
        }


        /// <summary>
        /// Generates the calculated results.
        /// </summary>
        /// <param name="expressionResults">The expression results.</param>
        private List<CalculatedResult> GenerateCalculatedResults(KeyValuePair<string, object>[] expressionResults)
        {
            List<CalculatedResult> calcResults = new List<CalculatedResult>();

            // Uses the same split as GenerateExpressions, so the dependent set matches exactly the
            // formulas that were left out of the expressions.
            var depResults = new List<EvaluatedResult>();
            foreach (EvaluatedResult evr in _evaluatedResults)
            {
                // if evaluation is not successful, hold it for processing from depedent formulas 
                if (evr.State != ResultState.Valid)
                {
                    depResults.Add(evr);
                }
            }

            // fill calculated results that are due to failed dependencies
            var depForm = GetDependentFormulas(depResults);
            // These formulas were never evaluated, but each still appears in the output as a
            // NoCalculation entry with no value.
            foreach (Formula f in depForm)
            {
                CalculatedResult calc = new CalculatedResult
                {
                    Name = f.EvaluationType.Name,
                    UsedFormulaId = f.FormulaId,
                    EvaluationType = f.EvaluationType,
                    Unit = f.Unit,
                    NumberOfDecimals = f.NumberOfDecimals,
                    State = ResultState.NoCalculation,
                    ErrorString = "No calculation",
                    DisplayName = f.DisplayName,
                    DisplayPosition = GetDisplayPosition(f)
                };
                calcResults.Add(calc);
            }

            if (_formulas != null)
            {
                foreach (KeyValuePair<string, object> pair in expressionResults)
                {
                    int id = -1;
                    Formula formula = null;

                    // Keys that do not parse as integers, such as digital input names, are
                    // skipped. Integer keys are matched to a formula by evaluation type id,
                    // ignoring formulas whose type family is Evaluated.
                    if (int.TryParse(pair.Key, NumberStyles.Any, FormatProvider, out id))
                    {
                        formula = _formulas.FirstOrDefault(item => (item.EvaluationTypeId == id) && (item.EvaluationType.Family != EvaluationFamily.Evaluated));
                    }

                    if (formula != null)
                    {
                        CalculatedResult calc = new CalculatedResult
                        {
                            Name = formula.EvaluationType.Name,
                            DisplayName = formula.DisplayName,
                            UsedFormulaId = formula.FormulaId,
                            EvaluationType = formula.EvaluationType,
                            Unit = formula.Unit,
                            NumberOfDecimals = formula.NumberOfDecimals,
                            DisplayPosition = GetDisplayPosition(formula)
                        };

                        object outcome = pair.Value;
                        // A boolean false means the formula's condition failed. FormattingError
                        // becomes Error, ReferenceError becomes ConditionNotSatisfied, and any
                        // other outcome is converted to a double.
                        if (typeof(bool).IsInstanceOfType(outcome) && (bool)outcome == false)
                        {
                            calc.State = ResultState.ConditionNotSatisfied;
                            calc.ErrorString = "Failed to pass condition";
                        }
                        else if (typeof(ExpressionEvaluator.EvaluationResultCodes).IsInstanceOfType(outcome) && (ExpressionEvaluator.EvaluationResultCodes)outcome == ExpressionEvaluator.EvaluationResultCodes.FormattingError)
                        {
                            calc.State = ResultState.Error;
                            calc.ErrorString = "Failed to parse or evaluate the expression";
                        }
                        else if (typeof(ExpressionEvaluator.EvaluationResultCodes).IsInstanceOfType(outcome) && (ExpressionEvaluator.EvaluationResultCodes)outcome == ExpressionEvaluator.EvaluationResultCodes.ReferenceError)
                        {
                            calc.State = ResultState.ConditionNotSatisfied;
                            calc.ErrorString = "Reference failure in the expression";
                        }
                        else
                        {
                            try
                            {
                                bool isInstanceOfType = typeof(double).IsInstanceOfType(pair.Value);
                                calc.Value = isInstanceOfType ? ((double)pair.Value) : Convert.ToDouble(pair.Value);
                                calc.State = ResultState.Valid;
                            }
                            catch
                            {
                                // Any outcome that Convert cannot turn into a double throws, and
                                // the exception is recorded here as an Error result rather than
                                // passed on.
                                calc.State = ResultState.Error;
                                calc.ErrorString = "Failed mapping the expression result to System.Double";
                            }
                        }

                        calcResults.Add(calc);
                    }
                }
            }

            return calcResults;
        }

        /// <summary>
        /// Perform calculation as part of postprocessing.
        /// </summary>
        /// <param name="calculationType">Type of calculation.</param>
        /// <exception cref="Cynerix.MultilabGlobal.Service.General.Exception.NotProperlyInitializedException">Post calculator is not properly initialized.</exception>
        public List<CalculatedResult> DoCalculation(CalculationType calculationType = CalculationType.EndOfMeasurement)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"PostCalculator doing calculation", CategorySource.Apc, TraceEventType.Information, PriorityFilter.DebugMax);

            if (!_isInitialized)
            {
                // Initialize must be called before the first calculation.
                throw new NotProperlyInitializedException("Post calculator is not properly initialized.");
            }

            if (!ShouldCalculate())
            {
                // With no formulas, nothing is evaluated, nothing is logged as returned and the id
                // list stays unchanged.
                return new List<CalculatedResult>();
            }

            // The factory is disposed when the calculation ends; the visitor is registered on it
            // before any expression is evaluated.
            using (ExpressionFactory factory = new ExpressionFactory())
            {
                ExpressionExpansionPack visitor = new ExpressionExpansionPack();
                factory.AddVisitor(visitor);

                var expressions = GenerateExpressions();

                var evaluator = new ExpressionEvaluator();

                // The keys of these results are read back as evaluation type ids in
                // GenerateCalculatedResults.
                KeyValuePair<string, object>[] calculationResults = evaluator.EvaluateExpressions(factory, expressions);

                var calcList = GenerateCalculatedResults(calculationResults);

                if (CalculationType.Intermediate == calculationType)
                {
                    // Intermediate calls return only new valid results. For example, if formula 12
                    // is valid and 15 failed, only 12 is returned, and 15 stays unrecorded so a
                    // later call can still return it.
                    var successfullyCalculatedIntermediateResult = calcList
                        .Where(r => r.State == ResultState.Valid)
                        .Where(r => !_alreadyCalculatedExpressions.Contains(r.EvaluationType.EvaluationTypeId))
                        .ToArray();

                    _alreadyCalculatedExpressions.AddRange(successfullyCalculatedIntermediateResult.Select(r => r.EvaluationType.EvaluationTypeId));

                    return successfullyCalculatedIntermediateResult.ToList();
                }

                // At the end of the measurement, every result not returned before is returned,
                // including NoCalculation and error states, and its id is recorded.
                if (CalculationType.EndOfMeasurement == calculationType)
                {
                    var calculationResult = calcList.Where(r => !_alreadyCalculatedExpressions.Contains(r.EvaluationType.EvaluationTypeId)).ToArray();

                    _alreadyCalculatedExpressions.AddRange(calculationResult.Select(r => r.EvaluationType.EvaluationTypeId));

                    return calculationResult.ToList();
                }

                // Reached only for a CalculationType value outside the two named members, such as
                // an integer cast to the enum.
                throw new NotSupportedException($"Not supported {nameof(CalculationType)} '{calculationType}'");
            }
        }

        /// <summary>
        /// Initialize post calculation.
        /// </summary>
        public void Initialize()
        {
            // Only sets the flag; formulas, evaluated results and the list of returned ids are
            // left as they are.
            _isInitialized = true;
        }
    }
}
