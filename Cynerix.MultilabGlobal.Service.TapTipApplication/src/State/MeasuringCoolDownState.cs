/*
 * Waits out the cool-down phase of a measurement, inheriting wire-break and cold-junction handling
 * from MeasuringBaseState. Timeout and abort lead to post-processing. Completed evaluations or the
 * end of the measurement choose an error-free or error measuring state instead.
 */
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.TapTipApplication.Application;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class MeasuringCoolDownState : MeasuringBaseState
    {
        public override void OnEnter(Application.TapTipApplication application)
        {
            // In preset mode 6 only the four primary-channel analyzers are deactivated; the
            // secondary ones are left as they are.
            if (application.TapTipPresetMode == 6)
            {
                application.QualityOneSignalAnalyzerPrimaryChannel.Deactivate();
                application.QualityTwoSignalAnalyzerPrimaryChannel.Deactivate();
                application.QualityThreeSignalAnalyzerPrimaryChannel.Deactivate();
                application.QualityFourSignalAnalyzerPrimaryChannel.Deactivate();
            }
        }

        public override void MaximumMeasurementTimerExpired(Application.TapTipApplication application)
        {
            application.State = new PostProcessingState();
        }

        public override void AbortApplication(Application.TapTipApplication application, ErrorCode errorCode)
        {
            // The abort code is recorded both as the measurement error and as channel 0's error
            // before being sent.
            application.MeasurementData.MeasurementErrorCode = errorCode;
            application.MeasurementData.SetChannelError(0, errorCode);

            //Propagate error
            application.Propagator.SendApplicationError(errorCode);
            application.State = new PostProcessingState();
        }

        public override void BothEvaluationsFound(Application.TapTipApplication application)
        {
            application.State = new MeasuringWithoutErrorState();
        }

        public override void MeasurementIsDone(Application.TapTipApplication app)
        {
            // Either channel carrying any code other than NO_ERROR, such as WIRE_BREAK_WARNING,
            // selects the error state; indexing channel 1 needs at least two channels.
            ErrorCode primaryErrorCode = app.MeasurementData.Channels[0].ChannelErrorCode;
            ErrorCode secondaryErrorCode = app.MeasurementData.Channels[1].ChannelErrorCode;

            if (primaryErrorCode != ErrorCode.NO_ERROR || secondaryErrorCode != ErrorCode.NO_ERROR)
            {
                app.State = new MeasuringWithErrorState();
            }
            else
            {
                app.State = new MeasuringWithoutErrorState();
            }
        }
    }
}
