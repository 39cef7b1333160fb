using System;
using System.Collections.Generic;

using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.Components;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Status;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.UserWarnings;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Helpers;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.State
{
    [CLSCompliant(false)]
    // ReSharper disable once ClassNeverInstantiated.Global
    public class WaitingProbeRemovalState : WaitingProbeRemovalStatebase
    {
        #region cons
        [CLSCompliant(false)]
        public WaitingProbeRemovalState(CeloxApplication.Application.CeloxApplication application) : base(application)
        {
        }
        #endregion

        #region CeloxStateBase overrides
        /// <summary>
        /// Runs once when the probe-removal phase begins. The order matters: missing evaluations
        /// are filled in before calculation, and the calculated results are recorded before
        /// Finished is sent.
        /// </summary>
        public override void OnEnterState()
        {
            MlgLogger.Instance.WriteLogEntryAssync(@"Entered state " + GetType().Name, CategorySource.ServiceApplication, System.Diagnostics.TraceEventType.Information, PriorityFilter.Full);

            // Analyzers and timers are stopped first so that no new evaluations arrive while
            // fallback results and calculations are being built.
            DeactivateComponents();
            Application.PrimaryChannelObserver.Deactivate();
            Application.CjcStateMonitor.Deactivate();

            // Check for possible wireless errors.
            HandleWirelessErrors();

            // Check for existence evaluations in the results
            TestEvaluationsFound();

            // Cleanup is sent with the measurement's own timestamp and its error code as it stands
            // after TestEvaluationsFound, which may have set CeloxUnknown.
            Application.Propagator.SendStatus(MeasurementState.WaitingProbeRemoval, Application.MeasurementData.Timestamp, Application.MeasurementData.MeasurementErrorCode);

            // Calculation must follow TestEvaluationsFound, because the fallback evaluations are
            // added to Calculator.EvaluatedResults there.
            List<CalculatedResult> calculatedResults = Application.Calculator.DoCalculation(Components.PostCalculator.CalculationType.EndOfMeasurement);

            foreach (CalculatedResult calculatedResult in calculatedResults)
            {
                // Each result is stored in the recorder before the whole list goes to clients, so
                // the saved measurement holds the same results that were shown.
                Application.Recorder.AddCalculatedResult(calculatedResult);
            }

            // The whole list is sent in one call, even when it is empty.
            Application.Propagator.SendCalculatedResult(calculatedResults);

            // Because of cleaning the probe the measurement can be finished
            Application.Propagator.SendStatus(MeasurementState.PostCalculationFinished, DateTime.Now, ErrorCode.NO_ERROR);

            // Kein Signal mehr, daher Ableitung beenden.
            Application.Recorder.StopRecording();

            // Angezeigten Fehler im Display löschen
            ShowRedLamp();

            // Display Information that transmission is completed.
            Application.Propagator.SendTransmissionComplete();

        }

        /// <summary>
        /// Intentionally has no effect in this state.
        /// </summary>
        public override void StartBathLevelEmfDetection()
        {
            // Dies kann per RS232 reinkommen, daher bleibt es ohne Folgen.
        }

        /// <summary>
        /// Bath-level results that arrive after this state is entered are ignored.
        /// </summary>
        public override void SetBathLevelEmfResult(EvaluatedResult bathLevelEmfResult)
        {
        }

        /// <summary>
        /// Stays in this state and only logs the event.
        /// </summary>
        public override CeloxState WireBreakChannel0()
        {
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} WireBreakChannel0 in {1}",
                Application.Place.ToString(), this.ToString()), CategorySource.ServiceApplication, System.Diagnostics.TraceEventType.Information, PriorityFilter.Full);

            /* The signal 'Disturbance' is no longer needed when
             * the probe arrives within this state, because reaching this state
             * means that the transmission is completed and a new measure can start. 
             */
            return this;
        }

        /// <summary>
        /// Saving happens here, once post-buffering is done, rather than on entry, so the recorded
        /// data includes the post-buffer samples.
        /// </summary>
        public override CeloxState PostbufferingFinished()
        {
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} PostbufferingFinished in {1}", //post buffering is finished
                Application.Place.ToString(), this.ToString()), CategorySource.ServiceApplication, System.Diagnostics.TraceEventType.Information, PriorityFilter.Full);

            // Signal detection window closed.
            // Save data to database and file.

            SaveMeasurement();

            // The ADC is reset after SaveMeasurement has only queued the database work, so the
            // save does not wait for the reset.
            Application.ResetAdc();

            // Send an event that the measurement has finished.
            Application.FireApplicationDone();

            // Sample processing is stopped last, after clients have been told that the application
            // is done.
            Application.StopProcessingSamples();

            // Stays in this state; leaving it is handled outside this method.
            return this;
        }
        #endregion

    }
}
