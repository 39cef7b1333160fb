/*
 * Finishes a measurement in one pass of OnEnter. It settles the measurement error code, stops the
 * maximum timer, fills channels that lack a result from the quality signal analyzers and generates
 * no-eval results. It then stops the CJC monitors and channel observers, reports
 * WaitingProbeRemoval, runs the post calculation and stops recording. It leaves at once: to
 * WaitForProbeRemovalState when a measuring state already signaled the end, otherwise to
 * EndWithErrorState or EndState by the error code.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.QuikTap;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Status;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class PostProcessingState : TapTipState
    {
        public override void OnEnter(Application.TapTipApplication Application)
        {
            Application.RequestWirelessReceiverBoxUpdate();
            // The error is settled before it is sent and before the status and routing below read
            // MeasurementErrorCode.
            Application.SetMeasurementError();

            if (Application.MeasurementData.MeasurementErrorCode != ErrorCode.NO_ERROR)
            {
                Application.Propagator.SendApplicationError(Application.MeasurementData.MeasurementErrorCode);
            }

            Application.MaxMeasurementTimer.Deactivate();

            // The fallback runs before GenerateNoEvalsForResults, so any result it adds is already
            // on its channel when no-eval results are generated.
            CheckForOtherQualityResults(Application);

            Application.GenerateNoEvalsForResults();

            Application.PrimaryChannelCjcStateMonitor.Deactivate();
            Application.SecondaryChannelCjcStateMonitor.Deactivate();

            Application.PrimaryChannelObserver.Deactivate();
            Application.PrimaryTempChannelObserver.Deactivate();
            Application.SecondaryChannelObserver.Deactivate();
            Application.SecondaryTempChannelObserver.Deactivate();

            // The status carries the measurement's own timestamp, not the current time.
            Application.Propagator.SendStatus(MeasurementState.WaitingProbeRemoval, Application.MeasurementData.Timestamp,
                                              Application.MeasurementData.MeasurementErrorCode);

            Application.PostCalculate();

            // Recording stops only after the post calculation has run.
            Application.Recorder.StopRecording();

            // In QuikTap TC mode, a 400 observer that never detected an evaluation sets the
            // place's below-400 error in the QuikTap status byte.
            if (Application.TapTipPresetMode == TapTipApplication.Application.TapTipApplication.QuikTapTcPresetMode && !Application.TemperatureObserver400.EvaluationDetected)
            {
                QuikTapStatusByte.Instance.SetErrorBelow400(Application.Place);
            }

            // Checked before the error code: once a measuring state has signaled the end, with or
            // without error, the next state is WaitForProbeRemovalState.
            if (Application.MeasurementEndAlreadySignaled)
            {
                Application.State = new WaitForProbeRemovalState();
                return;
            }

            if (Application.MeasurementData.MeasurementErrorCode != ErrorCode.NO_ERROR)
            {
                Application.State = new EndWithErrorState();
                return;
            }

            Application.State = new EndState();
        }

        public override void PostbufferingFinished(Application.TapTipApplication app)
        {
        }

        public override void DataAquisitionStopped(Application.TapTipApplication app)
        {
        }

        /// <summary>
        /// Lets each of the eight quality analyzers finish, then picks a fallback result separately
        /// for the primary and the secondary channel.
        /// </summary>
        private void CheckForOtherQualityResults(Application.TapTipApplication Application)
        {
            Application.QualityFourSignalAnalyzerPrimaryChannel.MeasurementIsDone();
            Application.QualityFourSignalAnalyzerSecondaryChannel.MeasurementIsDone();

            Application.QualityOneSignalAnalyzerPrimaryChannel.MeasurementIsDone();
            Application.QualityOneSignalAnalyzerSecondaryChannel.MeasurementIsDone();

            Application.QualityThreeSignalAnalyzerPrimaryChannel.MeasurementIsDone();
            Application.QualityThreeSignalAnalyzerSecondaryChannel.MeasurementIsDone();

            Application.QualityTwoSignalAnalyzerPrimaryChannel.MeasurementIsDone();
            Application.QualityTwoSignalAnalyzerSecondaryChannel.MeasurementIsDone();
            
            var primaryChannel = Application.MeasurementData.Channels[0];
            var secondaryChannel = Application.MeasurementData.Channels[1];
            if (Application.MeasurementData.Channels.Count != 0)
            {
                // The primary fallback applies only when the channel has no result of defined
                // quality and no error. Candidates are the four primary analyzers' results; null
                // and Undefined ones are dropped, the rest are ordered by Quality ascending, and
                // the first is taken. Example: if only QualityTwo and QualityFour give defined
                // results, the one with the lower Quality enum value wins.
                if (primaryChannel.EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Undefined) == 0 && primaryChannel.ChannelErrorCode == ErrorCode.NO_ERROR)
                {
                    var bestResult = new System.Collections.Generic.List<EvaluatedResult>
                                     {
                                             Application.QualityOneSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                             Application.QualityTwoSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                             Application.QualityThreeSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                             Application.QualityFourSignalAnalyzerPrimaryChannel.EvaluatedResult
                                     }.Where(
                                             r => null != r && r.Quality != EvaluatedResultQuality.Undefined)
                                      .OrderBy(
                                               r => r.Quality)
                                      .FirstOrDefault();

                    if(null != bestResult)
                    {
                        SetEvaluation(Application, bestResult);
                    }
                }

                // The secondary fallback applies only when the channel has no results at all and
                // no error. Candidates must reach the per-place
                // TapTipSecondaryChannelEvaluationMinimumThreshold instead of having a defined
                // quality. Example: with a threshold of 1000, candidates of 950 and 1200 leave
                // only 1200. The threshold is read again for each candidate.
                if (secondaryChannel.EvaluatedResults.Count == 0 && secondaryChannel.ChannelErrorCode == ErrorCode.NO_ERROR)
                {
                    var bestResult = new System.Collections.Generic.List<EvaluatedResult>
                                     {
                                             Application.QualityOneSignalAnalyzerSecondaryChannel.EvaluatedResult,
                                             Application.QualityTwoSignalAnalyzerSecondaryChannel.EvaluatedResult,
                                             Application.QualityThreeSignalAnalyzerSecondaryChannel.EvaluatedResult,
                                             Application.QualityFourSignalAnalyzerSecondaryChannel.EvaluatedResult
                                     }.Where(
                                             r => null != r && 
                                                  r.Value >= SystemConfigurator.Instance.GetParameterValue<double>(Application.Place,ParameterName.TapTipSecondaryChannelEvaluationMinimumThreshold))
                                      .OrderBy(
                                               r => r.Quality)
                                      .FirstOrDefault();

                    if (null != bestResult)
                    {
                        SetEvaluation(Application, bestResult);
                    }
                }
            } 
        }

        /// <summary>
        /// The result goes onto the measurement channel named by its own ChannelNumber, into the
        /// calculator and to clients, and then a plateau marker is created for it.
        /// </summary>
        private void SetEvaluation(Application.TapTipApplication Application, EvaluatedResult result)
                       {
                           Application.MeasurementData.AddEvaluatedResultToChannel(
                                                                                   result.ChannelNumber,
                                                                                   result);
                           Application.Calculator.EvaluatedResults.Add(result);
                           Application.Propagator.SendEvaluatedResult(result);
                           Application.CreatePlateauMarkerResult(result);
                       }
    }
}
