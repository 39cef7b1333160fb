using Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    /// <summary>
    /// Defines the behaviour for the measurement error state
    /// </summary>
    public class MeasuringWithErrorState : EconoCarbState
    {
        #region Overrides
        /// <summary>
        /// Entering the measurement error state
        /// </summary>
        /// <param name="Application">EconoCarb Application</param>
        public override void OnEnter(Application.EconoCarbApplication Application)
        {
            // Set Measurement error lamps
            var redLampTime = (double)SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.DurationOfRedLampInSeconds);
            // These blink and light values differ from EndWithErrorState, which passes Off and
            // Off.
            var blink = OnOffState.Off;
            var light = OnOffState.On;

            Application.ApplicationErrorOccured(Application.Propagator.SendLampState,
                                                Application.Propagator.SendMeasurementErrorToWirelessDisplay,
                                                Application.Propagator.SendRedBlinking,
                                                redLampTime,
                                                blink,
                                                light,
                                                true);
        }

        /// <summary>
        /// Event handler for the max measurement timer.
        /// </summary>
        /// <param name="Application">EconoCarb application.</param>
        public override void MaximumMeasurementTimerExpired(Application.EconoCarbApplication Application)
        {
            // StateTransition shutdown the application
            Application.State = new PostProcessingState();
        }

        /// <summary>
        /// Event handler for a wire break error on the secondary channel.
        /// </summary>
        /// <param name="Application">EconoCarb application.</param>
        public override void WireBreakSecondaryChannel(Application.EconoCarbApplication Application)
        { }

        /// <summary>
        /// Handle ErrorCode.RemoteBoard error on the secondary channel
        /// </summary>
        /// <param name="Application"></param>
        public override void CjcFailure(Application.EconoCarbApplication Application)
        { }

        /// <summary>
        /// Called when the application is going to be aborted with a given error code
        /// </summary>
        /// <param name="Application">the application</param>
        /// <param name="errorCode">the error code</param>
        public override void AbortApplication(Application.EconoCarbApplication Application, ErrorCode errorCode)
        {
            // Set the error code
            Application.MeasurementData.MeasurementErrorCode = errorCode;
            // The abort code is written to both the measurement and the channel before clients are
            // notified.
            Application.MeasurementData.SetChannelError(0, errorCode);
            Application.Propagator.SendApplicationError(errorCode);
            Application.State = new PostProcessingState();
        }
        #endregion

        /// <summary>
        /// Buffering events are ignored here; only the maximum timer or an abort leaves this state.
        /// </summary>
        public override void PostbufferingFinished(Application.EconoCarbApplication app)
        {
        }

        public override void DataAquisitionStopped(Application.EconoCarbApplication app)
        {
        }
    }
}
