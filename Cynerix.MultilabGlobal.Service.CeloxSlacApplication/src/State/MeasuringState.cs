using System;
using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Application;
using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.HeatNumber;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State
{
    /// <summary>
    /// State of the celox slac application where the 
    /// measurement is running until the evaluation was found or the measurement timer
    /// has expired.
    /// 
    /// </summary>
    public class MeasuringState : SlacState
    {
        #region Constructors

        public MeasuringState(SlacApplication application)
            : base(application) { }
        
        #endregion

        #region Behavior

        /// <summary>
        /// This method is called on entry into the state.
        /// </summary>
        protected override void OnEnterState()
        {
            // Get heat number before sending the application info to clients
            Application.MeasurementData.HeatNumber = HeatNumberServerManager.Instance[Application.Place].NextHeatNumber;

            // The heat number must be assigned above before this call, so clients receive it
            // together with the application info.
            Application.SendApplicationInfoToClients();

            // Unless this flag is set, the green lamp is turned off for the measurement. Otherwise
            // green stays on. Red is on in both cases.
            if (!Application.ShowGreenLightDuringMeasurement)
            {
                Application.Propagator.SendLampState(new Lamps
                      {
                          Green = OnOffState.Off,
                          Red = OnOffState.On,
                          Yellow = OnOffState.Off
                      }, OnOffState.On);
            }
            else
            {
                //Red light have to be enabled for new probe monitoring.
                Application.Propagator.SendLampState(new Lamps
                      {
                          Green = OnOffState.On,
                          Red = OnOffState.On,
                          Yellow = OnOffState.Off
                      }, OnOffState.On);
            }

            // start the maximum measurement time watcher
            Application.MaxSlacMeasurementTimer.Activate();

            // now activate the slac analyzer and thereby start 
            // the powerful analyzing capabilities
            Application.SlacAnalyzer.Activate();

            Application.Indexer.Activate();

            // Recording starts only after the analyzer and indexer are active, so recorded samples
            // line up with the analysis.
            Application.Recorder.StartRecording(Application.CurrentSample);

            Application.Propagator.SendStatus(MeasurementState.StartMeasuring, DateTime.Now);

            Application.MeasurementData.SetMeasurementTimeToCurrent();

            // Checkmate measurements do not advance the last measured heat number.
            if (!Application.MeasurementData.IsCheckmateMeasurement)
            {
                // Update last measured heat number with the heat number before sending the application info to clients
                HeatNumberServerManager.Instance.UpdateLastMeasuredHeatNumber(Application.Place, Application.MeasurementData.HeatNumber);
            }

            // Sent last, after status and measurement time, so the pre-buffer belongs to the
            // measurement already announced.
            Application.Propagator.SendPreBuffer(Application.MeasurementData.Channels);
        }

        #region Evaluation Found / Measurement Cancle

        /// <summary>
        /// Measurement of a circle was successfull. Proceed to the next state.
        /// </summary>
        public override SlacState EvaluationFound()
        {
            // The timer is stopped before the state changes, so it cannot expire in the next
            // state.
            Application.MaxSlacMeasurementTimer.Deactivate();

            return new WaitingProbeRemovalState(Application);
        }

        public override SlacState EvaluationDetectionAborted()
        {
            Application.MaxSlacMeasurementTimer.Deactivate();

            return new WaitingProbeRemovalState(Application);
        }

        #endregion

        #region Measurement Timer

        /// <summary>
        /// The maximum measurement timer has expired. Proceed to the next state.
        /// </summary>
        public override SlacState MaximumMeasurementTimerExpired()
        {
            // The timer has already fired, so there is nothing to deactivate here.
            return new WaitingProbeRemovalState(Application);
        }

        #endregion

        #region Wire Break

        /// <summary>
        /// When wire break has occured then set the flag to prohibit uploading to system repository
        /// Set the measurement error code accordingly, disable analyzer state controller inside to
        /// avoid further data processing. Send measurement error to the screen.
        /// </summary>
        public override SlacState WireBreak()
        {
            // The analyzer is stopped first so that no evaluation events follow the wire break.
            Application.SlacAnalyzer.Deactivate();

            Application.MeasurementData.MeasurementErrorCode = ErrorCode.WIRE_BREAK;
            // The error is recorded for the measurement as a whole and for channel 0.
            Application.MeasurementData.SetChannelError(0, ErrorCode.WIRE_BREAK);

            // deactivate application
            Application.Propagator.SendApplicationError(ErrorCode.WIRE_BREAK);

            return new WaitingProbeRemovalState(Application);
        }

        #endregion

        #region Abort Application

        /// <summary>
        /// When the application is aborted while it is measuring.
        /// </summary>
        public override SlacState AbortApplication(ErrorCode errorCode)
        {
            // The error code is stored before SendApplicationError, so whatever reacts to the
            // error sees it in the measurement data.
            Application.MeasurementData.MeasurementErrorCode = errorCode;
            Application.MeasurementData.SetChannelError(0, errorCode);

            // deactivate application
            Application.Propagator.SendApplicationError(errorCode);

            return new WaitingProbeRemovalState(Application);
        }

        #endregion

        #endregion
    }
}
