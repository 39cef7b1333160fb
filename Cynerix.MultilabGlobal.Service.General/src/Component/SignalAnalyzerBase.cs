using System;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.iM2.Logging;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.General.Component
{
    /// <summary>
    /// Base class for signal analyzer.
    /// </summary>
    public class SignalAnalyzerBase : ComponentBase
    {
        #region fields
        /// <summary>
        /// The event handler for an found evaluation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="evalutionresult">The <see cref="EvaluatedResult"/>.</param>
        public delegate void EvaluationIsFoundEventHandler(SignalAnalyzerBase sender, EvaluatedResult evalutionresult);

        /// <summary>
        /// Occurs when [evaluation found].
        /// </summary>
        public event EvaluationIsFoundEventHandler EvaluationFound;

        /// <summary>
        /// This stores evaluation type ids. The position of an id in the list becomes the display
        /// position of a result.
        /// </summary>
        private List<int> _displayPositions = new List<int>();
 
        /// <summary>
        /// Once set, later FireEvaluationFound calls are ignored. No code in this class ever resets
        /// it, so each instance reports only once.
        /// </summary>
        private bool _evaluationFoundHasFired;
        private Unit _unit;
        private EvaluatedResultQuality _evaluationQuality;
        private EvaluatedResult _foundResult;

        /// <summary>
        /// Gets or sets the type of the evaluation.
        /// </summary>
        /// <value>
        /// The type of the evaluation.
        /// </value>
        public EvaluationTypeEntity EvaluationType { get; set; }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>
        /// The unit.
        /// </value>
        public Unit Unit { get { return _unit; } set { _unit = value; } }

        /// <summary>
        /// Gets or sets the quality of the evaluation.
        /// </summary>
        /// <value>
        /// The quality of the evaluation.
        /// </value>
        public EvaluatedResultQuality EvaluationQuality { get { return _evaluationQuality; } set { _evaluationQuality = value; } }

        /// <summary>
        /// Gets the found evaluation value.
        /// </summary>
        /// <value>
        /// The evaluated result.
        /// </value>
        public EvaluatedResult EvaluatedResult { get { return _foundResult; } }

        /// <summary>
        /// List of positions that this analyzer should be placed within
        /// </summary>
        public List<int> DisplayPositions { get { return _displayPositions; } set { _displayPositions = value; } }

        /// <summary>
        /// Gets or sets the number of decimals to represent
        /// </summary>
        public int NumberOfDecimals { get; set; }

        #endregion fields 

        /// <summary>
        /// Fires the evaluation found event.
        /// </summary>
        /// <param name="evaluationresult">The evaluationresult.</param>
        protected void FireEvaluationFound(EvaluatedResult evaluationresult)
        {
            // Bouncing event check
            if (!_evaluationFoundHasFired)
            {
                // The result must not be null, because its fields are read here before any other
                // step.
                MlgLogger.Instance.WriteLogEntryAssync(
                    String.Format("FireEvaluationFound on channel={0} Quality={1} Index=[{2},{3}]"
                    , evaluationresult.ChannelNumber, evaluationresult.Quality, evaluationresult.BeginIndex,
                      evaluationresult.EndIndex)
                    , CategorySource.SourceDebug, System.Diagnostics.TraceEventType.Information, PriorityFilter.DefaultMinimum);

                // set the display position that done this signal analyzer
                evaluationresult.DisplayPosition = GetDisplayPosition(evaluationresult);

                // The order matters: derived classes adjust the result before it is stored and
                // published, and OnAfterEvaluationFound runs after all subscribers.
                this.OnBeforeEvaluationResult(evaluationresult);

                _foundResult = evaluationresult;

                if (EvaluationFound != null)
                {
                    EvaluationFound(this, evaluationresult);
                }

                this.OnAfterEvaluationFound(evaluationresult);

                // The flag is set last, so if a handler throws, the flag stays false and a later
                // call fires again.
                _evaluationFoundHasFired = true;
            }
        }

        /// <summary>
        /// Override in order to manipulate a evaluationresult BEFORE the event will be fired
        /// </summary>
        /// <param name="evaluationresult">The evaluationresult that the derived class can override</param>
        protected virtual void OnBeforeEvaluationResult(EvaluatedResult evaluationresult)
        {}

        /// <summary>
        /// Override in order to do after event will be fired actions
        /// </summary>
        /// <param name="evaluationresult">The evaluationresult</param>
        protected virtual void OnAfterEvaluationFound(EvaluatedResult evaluationresult) 
        {}

        private static void ThrowException(string message)
        {
            throw new NotProperlyInitializedException(message);
        }

         /// <summary>
         ///  check that the evt position is within the positions given by analyzer. If not then exclude this analyzer
         /// </summary>
         /// <param name="evaluationresult">the evt</param>
         /// <returns>the positions</returns>
        protected int GetDisplayPosition(EvaluatedResult evaluationresult)
        {
            // The value returned is an index in the list, not the id itself. For example, with
            // DisplayPositions [5, 9] and type id 9, the result is 1. An id that is not in the
            // list gives -1. EvaluationType must not be null.
            return (DisplayPositions.Contains(evaluationresult.EvaluationType.EvaluationTypeId)) ? DisplayPositions.IndexOf(evaluationresult.EvaluationType.EvaluationTypeId) : -1;
        }

        /// <summary>
        /// Handles the sample event.
        /// </summary>
        /// <param name="sample">The <see cref="Sample"/>.</param>
        protected override void DoInternalWork(Sample.Sample sample)
        {
            throw new NotImplementedException("no default internal work available");
        }

        /// <summary>
        /// Check if some parameters is initialized correctly 
        /// </summary>
        protected override void Initialize()
        {
            // Each check throws at the first missing setting, so only one problem is reported per
            // call.
            if (EvaluationType == null)
            {
                ThrowException("Signal analyzer is not properly initialized (Evaluation type is not set.).");
            }

            if (_unit == null)
            {
                ThrowException("Signal analyzer is not properly initialized (Unit is not set.).");
            }

            // Undefined is the sentinel for "not set", so an analyzer cannot be configured with quality
            // Undefined.
            if (_evaluationQuality == EvaluatedResultQuality.Undefined)
            {
                ThrowException("Signal analyzer is not properly initialized (Evaluation Quality is not set.).");
            }
        }

        /// <summary>
        /// Generate a no calculation result
        /// </summary>
        /// <param name="channelNumber">the channel number</param>
        /// <returns>the calettion result</returns>
        public EvaluatedResult GenerateNoCalcEvaluation(int channelNumber)
        {
            // This needs EvaluationType set, as checked in Initialize, or a NullReferenceException
            // is thrown. The -1 indices and timestamp mark that no window was evaluated.
            var evaluatedResult = new EvaluatedResult
            {
                Name = EvaluationType.Name,
                Unit = Unit,
                Timestamp = -1,
                WindowHeight = -1,
                WindowLength = -1,
                Value = 0,
                ChannelNumber = channelNumber,
                EndIndex = -1,
                BeginIndex = -1,
                Quality = EvaluationQuality,
                EvaluationType = EvaluationType,
                State = ResultState.NoCalculation,
                NumberOfDecimals = NumberOfDecimals,
                DisplayName = EvaluationType.Description
            };
            // set the display position
            evaluatedResult.DisplayPosition = GetDisplayPosition(evaluatedResult);
            return evaluatedResult;
        }
    }
}
