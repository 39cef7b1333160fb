/*
 * Wraps up a measurement coming from any measuring state. The final error is evaluated and
 * reported, timers and channel observers are stopped, and the WaitingProbeRemoval status is sent.
 * Any outstanding post-calculation then runs, recording stops and transmission completion is
 * announced, after which HasErrors decides between EndWithErrorState and EndState.
 */
using Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    public class PostProcessingState : EconoCarbState
    {
        /// <summary>
        /// Entry point of the state
        /// </summary>
        /// <param name="Application">EconoCarb application</param>
        public override void OnEnter(Application.EconoCarbApplication Application)
        {
            Application.RequestWirelessReceiverBoxUpdate();

            // Evaluate the measurement error
            Application.SetMeasurementError();

            // An application error is sent only for a real code, after SetMeasurementError has
            // settled it.
            if (Application.MeasurementData.MeasurementErrorCode != ErrorCode.NO_ERROR)
            {
                Application.Propagator.SendApplicationError(Application.MeasurementData.MeasurementErrorCode);
            }

            Application.MaxMeasurementTimer.Deactivate();
            Application.CjcStateMonitor.Deactivate();
            Application.SecondaryChannelObserver.Deactivate();
            Application.SecondaryTempChannelObserver.Deactivate();

            // Notify the status message
            Application.Propagator.SendStatus(MeasurementState.WaitingProbeRemoval, Application.MeasurementData.Timestamp, Application.MeasurementData.MeasurementErrorCode);

            // Calculate post measurement caclulations if needed
            if (!Application.PostCalculationFinished)
                Application.PostCalculate();

            Application.Recorder.StopRecording();

            Application.Propagator.SendTransmissionComplete();

            // HasErrors is read only after error evaluation and post-calculation have both run.
            if (Application.HasErrors)
                Application.State = new EndWithErrorState();
            else
                Application.State = new EndState();
        }

        /// <summary>
        /// Postbuffering and acquisition-stop events that arrive in this state are ignored.
        /// </summary>
        public override void PostbufferingFinished(Application.EconoCarbApplication app)
        {
        }

        public override void DataAquisitionStopped(Application.EconoCarbApplication app)
        {
        }
    }
}
