/*
 * Runs bath-level EMF detection in wireless mode, where the service does not time the start, so
 * Initiate does nothing. Start gives the quality-one and quality-two analyzers a shared minimum
 * EMF threshold and activates those whose quality level is enabled. VerifyResults then forwards
 * results to the recorder on channel 1, the calculator and the propagator. Quality two serves only
 * as a fallback for quality one, both for the EMF evaluations and for the lance input result.
 */
using System;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.CeloxApplication.State;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.BathLevelEmfStrategies
{
    /// <summary>
    /// Implements the same three-step interface as the wired strategy, but drives the application's
    /// own analyzers instead of sending a start request.
    /// </summary>
    internal class WirelessDetectionStrategy : IBathLevelEmfStrategy
    {
        #region IBathLevelEmfStrategy

        /// <summary>
        ///In WirelessBathEmf mode, there is no detection logic in the service for the timing of when to start the algorithm.
        ///Therefore this method is empty.
        /// </summary>
        /// <param name="application"></param>
        public void Initiate(CeloxApplication.Application.CeloxApplication application)
        {

        }
        /// <summary>
        /// Start the two detectors
        /// </summary>
        /// <param name="application"></param>
        public void Start(CeloxApplication.Application.CeloxApplication application)
        {

            // ?? binds looser than +, so this reads as (offset + secondary value) ?? NaN. An
            // offset of 0.5 and a value of 12.0 give 12.5. A missing secondary evaluation makes
            // the lifted sum null, so the threshold becomes NaN.
            double minimumThreshold = application.BathLevelEmf_EmfEvalWindowOffset + application?.SecondaryChannelEvaluation?.Value ?? Double.NaN;
            bool minimumThresholdEnabled = application.BathLevelEmf_EmfEvalWindowOffsetEnabled;

            // A NaN threshold turns the threshold off even when the offset setting is enabled; the
            // NaN value itself is still written to the detectors.
            if (double.IsNaN(minimumThreshold))
            {
                minimumThresholdEnabled = false;
            }

            // Each analyzer is configured and activated only if its quality level is enabled, and
            // both get identical threshold settings.
            if (application.BathLevelEmfQualityOneEnabled)
            {
                application.BathLevelEmfAnalyzerQualityOne.Detector.MinimumEmfThresholdEnabled = minimumThresholdEnabled;
                application.BathLevelEmfAnalyzerQualityOne.Detector.MinimumEmfThreshold = minimumThreshold;
                // The threshold settings are written before Activate, so the detector is already
                // set up when it starts.
                application.BathLevelEmfAnalyzerQualityOne.Activate();
            }
            if (application.BathLevelEmfQualityTwoEnabled)
            {
                application.BathLevelEmfAnalyzerQualityTwo.Detector.MinimumEmfThresholdEnabled = minimumThresholdEnabled;
                application.BathLevelEmfAnalyzerQualityTwo.Detector.MinimumEmfThreshold = minimumThreshold;
                application.BathLevelEmfAnalyzerQualityTwo.Activate();
            }
        }


        /// <summary>
        /// Both wireless BathLevelEmf analyzers can generate results.
        /// Because we perform a detection running in wireless mode, we need to verify that at least one result is sent.
        /// </summary>
        /// <param name="application"></param>
        public void VerifyResults(CeloxApplication.Application.CeloxApplication application)
        {
            // Quality two's evaluations are forwarded only when quality one detected nothing, and
            // every evaluation in its list is sent, not just one. Unlike the wired strategy, this
            // method adds no jump no-eval result.
            if (!application.BathLevelEmfAnalyzerQualityOne.Detected && application.BathLevelEmfAnalyzerQualityTwo.Detected)
            {
                foreach (var result in application.BathLevelEmfAnalyzerQualityTwo.Evaluations)
                {
                    application.Recorder.AddEvaluatedResultToChannel(1, result);

                    application.Calculator.EvaluatedResults.Add(result);
                    application.Propagator.SendEvaluatedResult(result);
                }
            }


            // When neither analyzer detected anything, quality one creates its no-eval results.
            if (!application.BathLevelEmfAnalyzerQualityOne.Detected && !application.BathLevelEmfAnalyzerQualityTwo.Detected)
            {
                application.BathLevelEmfAnalyzerQualityOne.CreateNoEvalResults();
            }

            // Lance input fallback: quality two's result when present, otherwise a no-calc
            // evaluation from quality one. Nothing happens if quality one already detected the
            // lance position.
            if (!application.BathLevelEmfLanceInputDetectorQualityOne.LancePositionDetected)
            {
                if (application.BathLevelEmfLanceInputDetectorQualityTwo.Result != null)
                {
                    var lanceInputResult = application.BathLevelEmfLanceInputDetectorQualityTwo.Result;
                    application.Recorder.AddEvaluatedResultToChannel(1, lanceInputResult);
                    application.Propagator.SendEvaluatedResult(lanceInputResult);

                    application.Calculator.EvaluatedResults.Add(lanceInputResult);
                }
                else
                {
                    application.BathLevelEmfLanceInputDetectorQualityOne.GenerateNoCalcEvaluation();
                }
            }
        }
        #endregion
    }
}
