/*
 * Ends a measurement once the probe is to be removed, and waits for post-buffering to finish. On
 * entry it stores the analysis and requests CJC temperature and battery status. It may downgrade a
 * NO_ERROR result to NO_EVALUATION, then shuts down the observers, analyzer and timer. It runs the
 * end-of-measurement calculation, stops recording and drives the end or error lamps.
 * PostbufferingFinished queues the save to the database worker and reports the application as
 * done. Every other event override returns the same state, so the application remains here until
 * it is replaced.
 */
#pragma warning disable
namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State
{
    using System;
    using System.Linq;

    using Cynerix.MultilabGlobal.Clients.Classes;
    using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Application;
    using Cynerix.MultilabGlobal.Service.General.Argument;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Service.General.Result;
    using Cynerix.MultilabGlobal.Service.General.State;
    using Cynerix.MultilabGlobal.Service.General.Utils;
    using Cynerix.MultilabGlobal.Service.UserWarnings;

    public class WaitingProbeRemovalState : SlacState
    {
        public WaitingProbeRemovalState(SlacApplication application)
            : base(application)
        {
        }

        protected override void OnEnterState()
        {
            this.Application.StoreAnalysis();

            // The CJC temperature and battery status are requested only when the measurement error
            // code is not NO_EVALUATION.
            if (this.Application.MeasurementData.MeasurementErrorCode != ErrorCode.NO_EVALUATION
                && this.Application.MeasurementData.MeasurementErrorCode != ErrorCode.NO_EVALUATION)
            {
                var cjcTempMessage = new MlgOperationArgumentCjcTemp
                                         {
                                             Place = this.Application.Place,
                                             UpdateInApplication = true
                                         };
                MlgClientManager.Instance.Execute(cjcTempMessage);

                MlgClientManager.Instance.Execute(
                    new MlgOperationArgumentBatteryStatusRequested
                        {
                            Place = this.Application.Place
                        });
            }

            if (this.Application.MeasurementData.MeasurementErrorCode == ErrorCode.NO_ERROR)
            {
                // index is the position in Channels and rises for every channel, so
                // SetChannelError addresses the list position, not ChannelNumber; if channel 0
                // were third in the list, index would be 2.
                var index = 0;
                foreach (Channel channel in this.Application.MeasurementData.Channels)
                {
                    if (channel.ChannelNumber == 0 && channel.ChannelErrorCode == ErrorCode.NO_ERROR)
                    {
                        // This is true when channel 0 has no evaluated results at all, or when
                        // every one of them has Undefined quality.
                        if (channel.EvaluatedResults.Where(result => result.Quality != EvaluatedResultQuality.Undefined).Count()
                            == 0)
                        {
                            // This downgrades the whole measurement, and not only the channel, so
                            // the status and lamp choices below see NO_EVALUATION.
                            this.Application.MeasurementData.MeasurementErrorCode = ErrorCode.NO_EVALUATION;
                            this.Application.MeasurementData.SetChannelError(index, ErrorCode.NO_EVALUATION);
                            this.Application.Propagator.SendApplicationError(ErrorCode.NO_EVALUATION);
                            EvaluatedResult result = null;
                            // A substitute result for channel 0 is generated and sent along the
                            // same path as the real results, so the recorder, calculator and
                            // clients all get it.
                            result = this.Application.SlacAnalyzer.GenerateNoCalcEvaluation(0);
                            this.PropagateResult(result);
                        }
                    }

                    index++;
                }

                // The non-fired results are propagated whenever the measurement started this block
                // as NO_ERROR, even if the loop has just downgraded it.
                this.Application.SlacAnalyzer.NonFiredResults.ForEach(r => this.PropagateResult(r));
            }

            // The observers, analyzer and maximum timer are deactivated so that no further events
            // reach the application while it waits for probe removal.
            this.Application.ChannelObserver.Deactivate();
            this.Application.ShortCircuitChannelObserver.Deactivate();
            this.Application.SlacAnalyzer.Deactivate();
            this.Application.MaxSlacMeasurementTimer.Deactivate();
            // The WaitingProbeRemoval status carries the final error code, including any downgrade
            // made above.
            this.Application.Propagator.SendStatus(
                MeasurementState.WaitingProbeRemoval,
                this.Application.MeasurementData.Timestamp,
                this.Application.MeasurementData.MeasurementErrorCode);
            // This runs after the evaluated results above have been added to
            // Calculator.EvaluatedResults, so the end-of-measurement calculation includes any
            // substitute or non-fired results.
            var calculatedResults = this.Application.Calculator.DoCalculation(Cynerix.MultilabGlobal.Service.Components.PostCalculator.CalculationType.EndOfMeasurement);
            foreach (CalculatedResult calcRes in calculatedResults)
            {
                // Each calculated result is recorded before StopRecording.
                this.Application.Recorder.AddCalculatedResult(calcRes);
            }

            this.Application.Propagator.SendCalculatedResult(calculatedResults);
            this.Application.Propagator.SendStatus(MeasurementState.PostCalculationFinished, DateTime.Now);
            this.Application.Recorder.StopRecording();

            // This is the DurationOfRedLampInSeconds parameter as configured, converted to double.
            // It is passed to both lamp branches below.
            var errorLampDurationMs = (double)SystemConfigurator.Instance.GetParameterValue<int>(
                this.Application.Place,
                ParameterName.DurationOfRedLampInSeconds);

            // The error code is read again after a possible downgrade. Only a measurement that
            // remained NO_ERROR (ended by its timer) gets the end lamp sequence; every other code, including
            // aborts, gets the error lamps.
            if (this.Application.MeasurementData.MeasurementErrorCode == ErrorCode.NO_ERROR)
            {
                // HornTime is read only for the successful end sequence.
                var finishedLampDurationMs = (double)SystemConfigurator.Instance.GetParameterValue<int>(
                    this.Application.Place,
                    ParameterName.HornTime);

                this.Application.ApplicationEndLamp(
                    errorLampDurationMs,
                    finishedLampDurationMs,
                    this.Application.Propagator.SendLampState,
                    AutomationDataMode.All);
            }
            else
            {
                this.Application.ApplicationErrorOccured(
                    this.Application.Propagator.SendLampState,
                    this.Application.Propagator.SendMeasurementErrorToWirelessDisplay,
                    this.Application.Propagator.SendRedBlinking,
                    errorLampDurationMs,
                    OnOffState.Blinking,
                    OnOffState.Blinking,
                    false);
            }

            // The transmission-complete message is sent last, after the status, result and lamp
            // messages above.
            this.Application.Propagator.SendTransmissionComplete();
        }

        /// <summary>
        /// Sends one evaluated result to the recorder's channel, the calculator's input list and
        /// the propagator, in that order.
        /// </summary>
        private void PropagateResult(EvaluatedResult result)
        {
            this.Application.Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
            this.Application.Calculator.EvaluatedResults.Add(result);
            this.Application.Propagator.SendEvaluatedResult(result);
        }

        /// <summary>
        /// Before the save, the probe type and place are copied onto the measurement data so that
        /// the stored record carries them.
        /// </summary>
        public override SlacState PostbufferingFinished()
        {
            this.Application.MeasurementData.ProbeType = this.Application.Probe;
            this.Application.MeasurementData.MeasurementPlace = this.Application.Place;

            // Store all measurement data only when enabled
            if (this.Application.StoreMeasurement)
            {
                // The measurement object is handed over as the work item's state and saved on the
                // database worker thread. The code below does not wait for the save to finish.
                WorkerThreadCatalog.DatabaseWorker.QueueUserWorkItem(
                    state =>
                        {
                            var measurementData = (Measurement)state;
                            measurementData.SaveMeasurement();

                            // Display a warning in case the database is almost full
                            if (Measurement.DatabaseMaintenanceRequired())
                            {
                                // The warning is logged for both places, whichever place made the
                                // measurement.
                                UserWarningManager.Instance.LogWarning(
                                    UserWarningType.DatabaseMaintenanceRequired,
                                    Places.Place1);
                                UserWarningManager.Instance.LogWarning(
                                    UserWarningType.DatabaseMaintenanceRequired,
                                    Places.Place2);
                            }

                            // Clients are notified only when the measurement has a positive
                            // MeasurementId, read after SaveMeasurement.
                            if (measurementData.MeasurementId > 0)
                            {
                                var mview =
                                    new MeasurementInfoView(
                                        measurementData,
                                        Measurement.GetAllDisplayValuesMeasurements());

                                mview.PlaceName =
                                    SystemConfigurator.Instance
                                        .GetCurrentPlaceInformation(
                                            measurementData.MeasurementPlace)
                                        .PlaceName;

                                MlgClientManager.Instance.Execute(
                                    new MlgOperationArgumentMeasurementSaved { MeasurementData = mview });
                            }

                            // The XML export runs whether or not the id check passed.
                            measurementData.SaveToXml();
                        },
                    this.Application.MeasurementData);
            }

            // The MeasurementSaved status is sent right after queueing, so it can reach clients
            // before the database write has finished.
            this.Application.Propagator.SendStatus(
                MeasurementState.MeasurementSaved,
                this.Application.MeasurementData.Timestamp);
            this.Application.ResetAdc();
            this.Application.FireApplicationDone();
            this.Application.StopProcessingSamples();
            // Returning this keeps the application in this state after it has reported itself
            // done.
            return this;
        }

        public override SlacState WireBreak()
        {
            // A wire break after the measurement has ended is ignored.
            return this;
        }

        public override SlacState AbortApplication(ErrorCode errorCode)
        {
            // An abort is ignored here, since the error code and lamps have already been settled
            // on entry.
            return this;
        }

        public override SlacState EvaluationDetectionAborted()
        {
            // A late evaluation-detection abort is ignored.
            return this;
        }

        public override SlacState MaximumMeasurementTimerExpired()
        {
            // The maximum timer was deactivated on entry, and any expiry that still arrives is
            // ignored.
            return this;
        }

        public override SlacState NewSetIsBeingActivate()
        {
            // Activating a new set does not change this state.
            return this;
        }
    }
}
