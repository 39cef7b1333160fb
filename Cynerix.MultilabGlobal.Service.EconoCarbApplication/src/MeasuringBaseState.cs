using Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    /// <summary>
    /// Base State for the measurement. Provides all the behaviour needed for the measurement state and
    /// for the cool down state.
    /// </summary>
    public abstract class MeasuringBaseState : EconoCarbState
    {
        /// <summary>
        /// Event handler for finding an evaluation or an error.
        /// This method is abstract because it behaves different in the different irodat states
        /// </summary>
        /// <param name="Application"></param>
        protected abstract void ErrorOrEvaluationFound(Application.EconoCarbApplication Application);

        #region EventHandlers
        /// <summary>
        /// Event handler for wire break.
        /// Beheaviour in both measurement states is to log and to go into the cool down state if irodat active.
        /// </summary>
        /// <param name="Application">EconoCarb application</param>
        public override void WireBreakSecondaryChannel(Application.EconoCarbApplication Application)
        {
            // A wire break only becomes the channel error if no result can be salvaged from the
            // analyzers first.
            Error(Application, ErrorCode.WIRE_BREAK);
        }

        /// <summary>
        /// If a failure occurs in the Cjcboard on the secondary channel. Whe go to the end state.
        /// </summary>
        /// <param name="Application">EconoCarb Application</param>
        public override void CjcFailure(Application.EconoCarbApplication Application)
        {
            // The CJC failure uses the same salvage path as a wire break, with NO_CJC
            // as the error code.
            Error(Application, ErrorCode.NO_CJC);
        }

        /// <summary>
        /// Completion and errors both funnel into ErrorOrEvaluationFound, so each subclass decides
        /// the next state in one place.
        /// </summary>
        public override void EvaluationFoundSecondaryChannel(Application.EconoCarbApplication Application)
        {
            ErrorOrEvaluationFound(Application);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Event handler for wire break.
        /// Beheaviour in both measurement states is to log and to go into the cool down state if irodat active.
        /// </summary>
        /// <param name="Application">EconoCarb application</param>
        /// <param name="error">error code that occurred</param>
        private void Error(Application.EconoCarbApplication Application, ErrorCode error)
        {
            // deactivate the analyzers in the error case.
            Application.QualityOneSignalAnalyzerSecondaryChannel.Deactivate();
            // The analyzers are deactivated before their results are read, so no analyzer can
            // publish a result while one is being chosen.
            Application.QualityTwoSignalAnalyzerSecondaryChannel.Deactivate();
            Application.QualityThreeSignalAnalyzerSecondaryChannel.Deactivate();
            Application.QualityFourSignalAnalyzerSecondaryChannel.Deactivate();

            // no evaluation was found so far. Irodat is 'ErrorCode.NO_ERROR'
            if (Application.MeasurementData.Channels[0].EvaluatedResults.Count == 0)
            {
                // List order does not matter; the result is chosen by Quality, not by position.
                var results = new List<EvaluatedResult>()
                {
                    Application.QualityOneSignalAnalyzerSecondaryChannel.EvaluatedResult,
                    Application.QualityTwoSignalAnalyzerSecondaryChannel.EvaluatedResult,
                    Application.QualityThreeSignalAnalyzerSecondaryChannel.EvaluatedResult,
                    Application.QualityFourSignalAnalyzerSecondaryChannel.EvaluatedResult
                };

                // Null results and results below the EconoCarbMinimumThreshold parameter are dropped; for
                // example, with a limit of 0.05, a value of 0.04 is discarded.
                var validResults = results.Where(r => r != null &&
                                                      r.Value >= SystemConfigurator.Instance.GetParameterValue<double>(Application.Place, ParameterName.EconoCarbMinimumThreshold));

                // The lowest Quality value wins, so quality one is preferred. If no result is
                // valid, the result is null and nothing is added.
                var result = validResults.OrderBy(r => r.Quality).FirstOrDefault();

                if (result != null)
                {
                    // A salvaged result goes to measurement data, clients and the calculator, and
                    // it also stops the error from being recorded below.
                    Application.MeasurementData.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                    Application.Propagator.SendEvaluatedResult(result);
                    Application.Calculator.EvaluatedResults.Add(result);
                }
            }

            // There is exactly one channel for the EconoCarb
            if (Application.MeasurementData.Channels[0].EvaluatedResults.Count == 0 && // still no evaluation found
                Application.MeasurementData.Channels[0].ChannelErrorCode == ErrorCode.NO_ERROR) // no error found so far
            {
                // set the error to the channel
                Application.MeasurementData.SetChannelError(0, error);
                // send error
                Application.Propagator.SendApplicationError(error);
            }

            // enter the ending state
            ErrorOrEvaluationFound(Application);
        }
        #endregion

        /// <summary>
        /// These events are ignored during measuring.
        /// </summary>
        public override void PostbufferingFinished(Application.EconoCarbApplication app)
        {
        }

        public override void DataAquisitionStopped(Application.EconoCarbApplication app)
        {
        }
    }
}
