/*
 * Error branch after a measurement. On entry it reports the error through the lamp, wireless
 * display and red blinking senders for the configured red lamp duration, deactivates all eight
 * quality signal analyzers, marks the measurement end as signaled and runs the post calculation.
 * It moves to PostProcessingState at once when the measurement is done. Otherwise only the maximum
 * measurement timer or an abort moves it on, because the wire break, CJC failure, postbuffering
 * and acquisition-stop handlers here are empty.
 */
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class MeasuringWithErrorState : TapTipState
    {
        public override void OnEnter(Application.TapTipApplication Application)
        {
            // The red lamp duration is a per-place parameter, read on each entry.
            var warnLightDuration =
                    SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.DurationOfRedLampInSeconds);
            Application.ApplicationErrorOccured(
                                                Application.Propagator.SendLampState,
                                                Application.Propagator.SendMeasurementErrorToWirelessDisplay,
                                                Application.Propagator.SendRedBlinking,
                                                warnLightDuration,
                                                OnOffState.Off,
                                                OnOffState.Off,
                                                true);
            // Stopping the quality analyzers here means PostProcessingState works with whatever
            // results they hold at this point.
            Application.QualityOneSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityTwoSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityThreeSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityFourSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityOneSignalAnalyzerSecondaryChannel.Deactivate();
            Application.QualityTwoSignalAnalyzerSecondaryChannel.Deactivate();
            Application.QualityThreeSignalAnalyzerSecondaryChannel.Deactivate();
            Application.QualityFourSignalAnalyzerSecondaryChannel.Deactivate();
            // Set before PostProcessingState can run, so that state routes to
            // WaitForProbeRemovalState instead of EndState or EndWithErrorState.
            Application.MeasurementEndAlreadySignaled = true;

            Application.PostCalculate();

            if (Application.MeasurementIsDone())
            {
                Application.State = new PostProcessingState();
            }
        }
        
        public override void MaximumMeasurementTimerExpired(Application.TapTipApplication Application)
        {
            Application.State = new PostProcessingState();
        }
        
        /// <summary>
        /// Empty overrides: a channel fault reported in this state changes nothing.
        /// </summary>
        public override void WireBreak(Application.TapTipApplication Application, int channelNumber)
        {
        }

        public override void CjcFailure(Application.TapTipApplication Application, int channelNumber)
        {
        }

        /// <summary>
        /// Same as the abort in MeasuringState: the code is stored on the measurement and channel
        /// 0, sent to clients, and post-processing follows.
        /// </summary>
        public override void AbortApplication(Application.TapTipApplication Application, ErrorCode errorCode)
        {
            Application.MeasurementData.MeasurementErrorCode = errorCode;
            Application.MeasurementData.SetChannelError(0, errorCode);
            Application.Propagator.SendApplicationError(errorCode);
            Application.State = new PostProcessingState();
        }

        /// <summary>
        /// Empty: neither event causes a transition from this state.
        /// </summary>
        public override void PostbufferingFinished(Application.TapTipApplication app)
        {
        }

        public override void DataAquisitionStopped(Application.TapTipApplication app)
        {
        }

    }
}
