using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using System;
using Cynerix.MultilabGlobal.Service.General.Component;

namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    /// <summary>
    /// This is the main measuring state, entered after the primary channel has been observed. The
    /// fixed-dip timer runs only while this state is active.
    /// </summary>
    public class MeasuringState : MeasuringBaseState
    {
        /// <summary>
        /// Entering the measurement state
        /// </summary>
        /// <param name="Application">EconoCarb Application</param>
        public override void OnEnter(Application.EconoCarbApplication Application)
        {
            // Do not observe the primary channerl after mpp found
            Application.PrimaryChannelObserver.Deactivate();

            // Reading NextHeatNumber comes before SendApplicationInfoToClients so that clients
            // receive the new heat number.
            Application.MeasurementData.HeatNumber = HeatNumberServerManager.Instance[Application.Place].NextHeatNumber;
            Application.SendApplicationInfoToClients();

            // The horn stays off; the green lamp is lit only if ShowGreenLightDuringMeasurement is
            // set.
            Application.Propagator.SendLampState(new Lamps { Green = Application.ShowGreenLightDuringMeasurement ? OnOffState.On : OnOffState.Off, Red = OnOffState.Off, Yellow = OnOffState.On, Blue = OnOffState.On }, OnOffState.Off);

            // Activate needed components
            Application.MaxMeasurementTimer.Activate();
            // Activating the delayed secondary-channel analysis and the indexer comes before
            // recording starts.
            Application.SignalAnalyzerSecondaryChannelDelay.Activate();
            Application.Indexer.Activate();

            // Start Recording
            Application.Recorder.StartRecording(Application.CurrentSample);

            // Notify the status message
            Application.Propagator.SendStatus(MeasurementState.StartMeasuring, DateTime.Now, ErrorCode.NO_ERROR);

            // set the measurement time
            Application.MeasurementData.SetMeasurementTimeToCurrent();

            // Set the heat number
            if (!Application.MeasurementData.IsCheckmateMeasurement)
                HeatNumberServerManager.Instance.UpdateLastMeasuredHeatNumber(Application.Place, Application.MeasurementData.HeatNumber);

            // The pre-buffer is sent after the measurement time and heat number are set.
            Application.Propagator.SendPreBuffer(Application.MeasurementData.Channels);

            // Activate FixedDip Timer
            Application.FixedDipTimer.Activate();
        }

        /// <summary>
        /// The fixed-dip timer is deactivated on every exit, so it cannot fire in a later state.
        /// </summary>
        public override void OnExit(Application.EconoCarbApplication Application)
        {
            Application.FixedDipTimer.Deactivate();
        }

        #region EventHandlers
        /// <summary>
        /// Event handler for the fixed dip.
        /// </summary>
        /// <param name="Application">EconoCarb application.</param>
        public override void FixedDipTimerExpired(Application.EconoCarbApplication Application)
        {
            // goto Dip expired state
            Application.State = new DipExpiredState();
        }

        /// <summary>
        /// For a fixed measurement without errors, the state stays here so the fixed-dip timer can
        /// still move it on.
        /// </summary>
        protected override void ErrorOrEvaluationFound(Application.EconoCarbApplication Application)
        {
            if (!Application.HasChannelRunning)
            {
                // The HasErrors check comes after PostCalculate, so errors found by the post
                // calculation also lead to the error state.
                if (Application.FixedMeasurement)
                {
                    // Post calulcate only when no irodat logic is active!
                    if (!Application.PostCalculationFinished)
                    {
                        Application.PostCalculate();
                    }
                    if (Application.HasErrors)
                    {
                        Application.State = new MeasuringWithErrorState();
                    }
                }
                else
                {
                    Application.State = new PostProcessingState();
                }
            }
        }

        /// <summary>
        /// The measurement and channel 0 both receive the abort code, overwriting any earlier
        /// channel error.
        /// </summary>
        public override void AbortApplication(Application.EconoCarbApplication Application, ErrorCode errorCode)
        {
            // Set the error code
            Application.MeasurementData.MeasurementErrorCode = errorCode;

            // set the channel errors, because the calculator doesn't do this, when there are no evaluated results
            Application.MeasurementData.SetChannelError(0, errorCode);
            Application.Propagator.SendApplicationError(errorCode);
            // Goto PostProcessingState
            Application.State = new PostProcessingState();
        }
        #endregion
    }
}
