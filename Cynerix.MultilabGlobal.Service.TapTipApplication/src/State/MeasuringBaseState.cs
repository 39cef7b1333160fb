/*
 * Gives every measuring state shared handling of a wire break or missing cold-junction
 * compensation on a channel. The failed channel's four quality analyzers are finished and
 * deactivated, and the channel is marked with the error. If the channel is then left without a
 * usable evaluation, the best analyzer result is adopted as a fallback and fed to the measurement
 * data, propagator and calculator. WireBreakErrorCodeHelper then turns the error into the code
 * that decides whether the state stays, reports an error or moves on.
 */
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public abstract class MeasuringBaseState : TapTipState
    {
        #region Default behaviour for events

        public override void WireBreak(Application.TapTipApplication Application, int channelNumber)
        {
            ErrorOnChannel(Application, channelNumber, ErrorCode.WIRE_BREAK);
        }

        public override void CjcFailure(Application.TapTipApplication Application, int channelNumber)
        {
            ErrorOnChannel(Application, channelNumber, ErrorCode.NO_CJC);
        }

        #endregion Default behaviour for events

        /// <summary>
        /// Channel 0 uses the primary analyzers and 1 the secondary ones. Any other number skips
        /// both blocks, adopts no fallback and goes straight to error-code evaluation and the state
        /// change.
        /// </summary>
        private void ErrorOnChannel(Application.TapTipApplication Application, int channelNumber, ErrorCode error)
        {
            EvaluatedResult FallBackForPrimaryErrorResult = null;

            if (channelNumber == 0)
            {
                // Finishing comes before deactivation; the analyzers' EvaluatedResult properties
                // are read afterwards for the fallback.
                Application.QualityOneSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                Application.QualityTwoSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                Application.QualityThreeSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                Application.QualityFourSignalAnalyzerPrimaryChannel.MeasurementIsDone();

                Application.QualityOneSignalAnalyzerPrimaryChannel.Deactivate();
                Application.QualityTwoSignalAnalyzerPrimaryChannel.Deactivate();
                Application.QualityThreeSignalAnalyzerPrimaryChannel.Deactivate();
                Application.QualityFourSignalAnalyzerPrimaryChannel.Deactivate();

                //Set measurement channel error
                Application.MeasurementData.SetChannelError(channelNumber, error);

                // A fallback is looked for only when the channel holds no result of non-Error
                // quality, which includes an empty result list.
                if (Application.MeasurementData.Channels[channelNumber].EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Error) == 0)
                {
                    var resultWithoutWireBreak = new List<EvaluatedResult>() {  
                        Application.QualityOneSignalAnalyzerPrimaryChannel.EvaluatedResult,
                        Application.QualityTwoSignalAnalyzerPrimaryChannel.EvaluatedResult,
                        Application.QualityThreeSignalAnalyzerPrimaryChannel.EvaluatedResult,
                        Application.QualityFourSignalAnalyzerPrimaryChannel.EvaluatedResult  
                    }.Where(
                        r => r != null && r.Quality != EvaluatedResultQuality.Error
                    );

                    // OrderBy sorts by the quality enum ascending, so the lowest enum value wins.
                    // FirstOrDefault yields null when every analyzer result is null or of Error
                    // quality, and then nothing is added.
                    FallBackForPrimaryErrorResult = resultWithoutWireBreak.OrderBy(r => r.Quality).FirstOrDefault();
                }
            }

            if (channelNumber == 1)
            {
                Application.QualityOneSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                Application.QualityTwoSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                Application.QualityThreeSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                Application.QualityFourSignalAnalyzerSecondaryChannel.MeasurementIsDone();

                Application.QualityOneSignalAnalyzerSecondaryChannel.Deactivate();
                Application.QualityTwoSignalAnalyzerSecondaryChannel.Deactivate();
                Application.QualityThreeSignalAnalyzerSecondaryChannel.Deactivate();
                Application.QualityFourSignalAnalyzerSecondaryChannel.Deactivate();

                //Set measurement channel error
                Application.MeasurementData.SetChannelError(channelNumber, error);

                if (Application.MeasurementData.Channels[channelNumber].EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Error) == 0)
                {
                    // Unlike the primary channel, candidates are chosen by Value against the
                    // configured minimum threshold, read again for each candidate. For example,
                    // with threshold 5.0, results of 4.9 and 6.2 leave only the 6.2 one.
                    var resultWithoutWireBreak = new List<EvaluatedResult>() {  
                        Application.QualityOneSignalAnalyzerSecondaryChannel.EvaluatedResult,
                        Application.QualityTwoSignalAnalyzerSecondaryChannel.EvaluatedResult,
                        Application.QualityThreeSignalAnalyzerSecondaryChannel.EvaluatedResult,
                        Application.QualityFourSignalAnalyzerSecondaryChannel.EvaluatedResult  
                    }.Where(
                        r => r != null && r.Value >= SystemConfigurator.Instance.GetParameterValue<double>(Application.Place, ParameterName.TapTipSecondaryChannelEvaluationMinimumThreshold)
                    );

                    FallBackForPrimaryErrorResult = resultWithoutWireBreak.OrderBy(r => r.Quality).FirstOrDefault();
                }
            }

            if (FallBackForPrimaryErrorResult != null)
            {
                // The result is stored under its own ChannelNumber, then sent, added to the
                // calculator and marked as a plateau before PostCalculate runs.
                Application.MeasurementData.AddEvaluatedResultToChannel(FallBackForPrimaryErrorResult.ChannelNumber, FallBackForPrimaryErrorResult);
                Application.Propagator.SendEvaluatedResult(FallBackForPrimaryErrorResult);
                Application.Calculator.EvaluatedResults.Add(FallBackForPrimaryErrorResult);
                Application.CreatePlateauMarkerResult(FallBackForPrimaryErrorResult);
                Application.PostCalculate();
            }

            // The helper gets the original error and the measurement data as it stands after the
            // fallback step; codes other than WIRE_BREAK, such as NO_CJC, come back unchanged.
            ErrorCode PostErrorCode = WireBreakErrorCodeHelper.DetermineErrorCode(Application.Place, error, Application.MeasurementData);

            // There is a wire break error on the primary channel, leave the state unchanged.
            if (channelNumber == 0 && PostErrorCode == ErrorCode.WIRE_BREAK)
            {
                // The measurement stays in the current state, and no application error is sent for
                // this case.
                return;
            }

            if (PostErrorCode != ErrorCode.NO_ERROR)
            {
                // Any code but NO_ERROR is sent, including WIRE_BREAK from the secondary channel
                // and WIRE_BREAK_WARNING.
                Application.Propagator.SendApplicationError(PostErrorCode);
            }

            //Fixed measurement.
            if (Application.FixedMeasurement)
            {
                // For a fixed measurement the next state depends on the code; otherwise
                // post-processing follows whatever the code.
                Application.State = (PostErrorCode == ErrorCode.NO_ERROR) ? (TapTipState)new MeasuringWithoutErrorState() : (TapTipState)new MeasuringWithErrorState();
            }
            else
            {
                Application.State = new PostProcessingState();
            }

        }

        /// <summary>
        /// Overridden with no body, so neither event changes state while a derived measuring state
        /// is active.
        /// </summary>
        public override void PostbufferingFinished(Application.TapTipApplication app)
        {
            // don't do anything here.
        }

        public override void DataAquisitionStopped(Application.TapTipApplication app)
        {
            // don't do anything here.
        }

    }
}
