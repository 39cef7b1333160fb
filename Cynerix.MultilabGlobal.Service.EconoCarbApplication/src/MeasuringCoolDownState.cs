/*
 * Handles the phase entered from DipExpiredState, after the fixed dip time has passed, while the
 * measurement keeps running. When the maximum measurement timer expires and channel 0 has neither
 * a result nor an error, the best of the four quality analyzers' results that pass the minimum
 * threshold is recorded before PostProcessingState is entered. Errors and evaluations come in
 * through the base class and reach ErrorOrEvaluationFound, and an abort sets the error and goes
 * straight to PostProcessingState.
 */
using Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Result;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    /// <summary>
    /// Representing the irodat state of the measurement
    /// </summary>
    public class MeasuringCoolDownState : MeasuringBaseState
    {
        /// <summary>
        /// Records the result in measurement data, in the calculator's list and at the clients, in
        /// that order; callers pass only a non-null result.
        /// </summary>
        private void SetEvaluation(Application.EconoCarbApplication Application, EvaluatedResult result)
        {
            Application.MeasurementData.AddEvaluatedResultToChannel(result.ChannelNumber, result);
            Application.Calculator.EvaluatedResults.Add(result);
            Application.Propagator.SendEvaluatedResult(result);
        }
        #region EventHandlers
        /// <summary>
        /// This timer expires, when the max measurement timer expires and the irodat logic is active.
        /// </summary>
        /// <param name="Application">EconoCarb application</param>
        public override void MaximumMeasurementTimerExpired(Application.EconoCarbApplication Application)
        {
            var channel = Application.MeasurementData.Channels[0];

            // there is only one channel
            if (Application.MeasurementData.Channels.Count > 0 &&
                channel.EvaluatedResults.Count == 0 && // no evaluated results found
                channel.ChannelErrorCode == ErrorCode.NO_ERROR) // no error occurred so far
            {
                var results = new List<EvaluatedResult>()
                {
                    Application.QualityOneSignalAnalyzerSecondaryChannel.EvaluatedResult,
                    Application.QualityTwoSignalAnalyzerSecondaryChannel.EvaluatedResult,
                    Application.QualityThreeSignalAnalyzerSecondaryChannel.EvaluatedResult,
                    Application.QualityFourSignalAnalyzerSecondaryChannel.EvaluatedResult
                };

                // Null slots and values below EconoCarbMinimumThreshold are dropped, so with a
                // threshold of 0.05 a 0.04 result is discarded.
                var validResults = results.Where(r => r != null &&
                                                      r.Value >= SystemConfigurator.Instance.GetParameterValue<double>(Application.Place, ParameterName.EconoCarbMinimumThreshold));

                // The lowest Quality wins, so quality 1 beats quality 3. OrderBy is stable, so on
                // equal quality the earlier analyzer in the list wins, and the result is null when
                // nothing passed the filter.
                var result = validResults.OrderBy(r => r.Quality).FirstOrDefault();

                if (result != null)
                {
                    SetEvaluation(Application, result);
                }
            }

            // go to the post processing state
            Application.State = new PostProcessingState();
        }
        #endregion

        protected override void ErrorOrEvaluationFound(Application.EconoCarbApplication Application)
        {
            // Nothing happens while a channel is still running.
            if (!Application.HasChannelRunning)
            {
                if (!Application.FixedMeasurement)
                {
                    Application.State = new PostProcessingState();
                }
                else
                {
                    //we have to calculate the post calculation here
                    if (!Application.PostCalculationFinished)
                    {
                        // In a fixed measurement the state stays here after post-calculation. The
                        // maximum measurement timer or an abort later moves it to
                        // PostProcessingState, which skips PostCalculate once
                        // PostCalculationFinished is set.
                        Application.PostCalculate();
                    }
                }
            }
        }

        public override void AbortApplication(Application.EconoCarbApplication Application, ErrorCode errorCode)
        {
            // Set the error code
            Application.MeasurementData.MeasurementErrorCode = errorCode;

            // The channel error is set without checking for an existing result or error, unlike
            // the base Error path, which only sets it when both are absent.
            Application.MeasurementData.SetChannelError(0, errorCode);

            Application.Propagator.SendApplicationError(errorCode);
            // Goto PostProcessingState
            Application.State = new PostProcessingState();
        }
    }
}
