/*
 * Success branch after a measurement. On entry it sets the end-of-measurement lamp pattern for a
 * configured duration and horn blinking time with all automation data, marks the measurement end
 * as signaled and runs the post calculation. When the measurement is done it moves to
 * PostProcessingState at once. Otherwise only the maximum measurement timer or an abort moves it
 * on, since the other event handlers here are empty. Unlike the error branch, it does not
 * deactivate the quality signal analyzers.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class MeasuringWithoutErrorState : TapTipState
    {
        public override void OnEnter(Application.TapTipApplication Application)
        {
            // The lamp duration comes from the DurationOfRedLampInSeconds parameter and the
            // blinking time from HornTime, both per place.
            var greenLightDuration =
                    SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.DurationOfRedLampInSeconds);
            var blinkingTime =
                    SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.HornTime);
            Application.ApplicationEndLamp(
                                           greenLightDuration,
                                           blinkingTime,
                                           Application.Propagator.SendLampState,
                                           AutomationDataMode.All);
            // Makes PostProcessingState go to WaitForProbeRemovalState rather than an end state.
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
        /// Empty overrides: channel faults and the postbuffering and acquisition-stop events change
        /// nothing in this state.
        /// </summary>
        public override void WireBreak(Application.TapTipApplication Application, int channelNumber)
        {
        }

        public override void CjcFailure(Application.TapTipApplication Application, int channelNumber)
        {
        }

        public override void AbortApplication(Application.TapTipApplication Application, ErrorCode errorCode)
        {
            Application.MeasurementData.MeasurementErrorCode = errorCode;
            Application.MeasurementData.SetChannelError(0, errorCode);
            Application.Propagator.SendApplicationError(errorCode);
            Application.State = new PostProcessingState();
        }

        public override void PostbufferingFinished(Application.TapTipApplication app)
        {
        }

        public override void DataAquisitionStopped(Application.TapTipApplication app)
        {
        }
    }
}
