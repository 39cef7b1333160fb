/*
 * Holds the behaviour shared by the states that wait for probe removal: end-of-measurement helpers
 * that a derived state's entry code calls, and handlers that keep the state unchanged for late
 * events. DeactivateComponents stops the timers and signal analyzers. HandleWirelessErrors
 * requests the CJC temperature and battery status unless the link has already failed.
 * TestEvaluationsFound adds no-calc results and the NO_EVALUATION error for channels without
 * evaluations, and also covers the temperature observers. ShowRedLamp chooses the end lamp or the
 * error lamp from the current error code, so calling it after TestEvaluationsFound lets a missing
 * evaluation switch it to the error lamp. SaveMeasurement queues storage on the database worker.
 */
using System;
using System.Linq;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Status;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.UserWarnings;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.State
{
    public abstract class WaitingProbeRemovalStatebase : CeloxState
    {
        /// <summary>
        /// Declared abstract again, so each derived state must decide how to treat a late
        /// bath-level EMF start or result.
        /// </summary>
        public abstract override void StartBathLevelEmfDetection();
        public abstract override void SetBathLevelEmfResult(EvaluatedResult bathLevelEmfResult);

        #region cons
        public WaitingProbeRemovalStatebase(CeloxApplication.Application.CeloxApplication application) : base(application)
        {
        }
        #endregion

        #region common behavior
        /* Test whether CalculatedResults are found, if not then
         * generate a dummy result.
         */
        protected void TestEvaluationsFound()
        {
            // True only if no error was recorded before this check, and the loop never changes it.
            // With an error-free start, every channel lacking evaluations sets NO_EVALUATION and
            // sends the application error. With an earlier error, no channel does, though no-calc
            // results are still added.
            bool firstWarningGenerated = Application.MeasurementData.MeasurementErrorCode == ErrorCode.NO_ERROR;

            foreach (Channel channel in Application.MeasurementData.Channels)
            {
                // If Temp-only, skip the two channels emf1 and emf2 but not tc1
                if (Application.LogEmfForTempOnlyMeasurements && Application.Probe == ProbeType.Temperature && channel.ChannelNumber == 1)
                {
                    continue;
                }

                // niot filled by SW because of backward compatability, will be filled with an empty list by xml reading
                if (channel.ChannelType == ChannelType.Emf50Hz)
                {
                    continue;
                }
                // A channel counts as evaluated only if it holds a result whose quality is not
                // Undefined. For example, a channel with two Undefined results still gets the
                // error and a no-calc result.
                if (channel.EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Undefined) == 0)
                {
                    // Explicitly handle this case by giving error.
                    if (firstWarningGenerated)
                    {
                        Application.MeasurementData.MeasurementErrorCode = ErrorCode.NO_EVALUATION;
                        Application.MeasurementData.SetChannelError(channel.ChannelNumber, ErrorCode.NO_EVALUATION);
                        Application.Propagator.SendApplicationError(ErrorCode.NO_EVALUATION);
                    }

                    EvaluatedResult evaluationNoCalc;
                    // Only channels 0 and 1 map to a quality-one analyzer that can build a no-calc
                    // result. Any other channel number ends with null, so it may get the error but
                    // gets no result.
                    switch (channel.ChannelNumber)
                    {
                        case 0:
                            evaluationNoCalc = Application.QualityOneSignalAnalyzerPrimaryChannel.GenerateNoCalcEvaluation(channel.ChannelNumber);
                            break;
                        case 1:
                            evaluationNoCalc = Application.QualityOneSignalAnalyzerSecondaryChannel.GenerateNoCalcEvaluation(channel.ChannelNumber);
                            break;
                        default:
                            evaluationNoCalc = null;
                            break;
                    }

                    if (evaluationNoCalc != null)
                    {
                        // The no-calc result is recorded on its own channel, added to the
                        // calculator, sent, and then used to create a plateau marker result.
                        Application.Recorder.AddEvaluatedResultToChannel(evaluationNoCalc.ChannelNumber, evaluationNoCalc);

                        Application.Calculator.EvaluatedResults.Add(evaluationNoCalc);
                        Application.Propagator.SendEvaluatedResult(evaluationNoCalc);
                        Application.CreatePlateauMarkerResult(evaluationNoCalc);
                    }
                }

            }
            // Runs once after all channels, whatever the loop found.
            GenerateTemperatureObserversNoCalc();

            // In preset mode 8, if the 400 observer has no evaluation, the below-400 error is set
            // in the QuikTap status byte for this place.
            if (Application.CeloxPresetMode == 8 && !Application.TemperatureObserver400.EvaluationDetected)
            {
                QuikTapStatusByte.Instance.SetErrorBelow400(Application.Place);
            }
        }



        private void GenerateTemperatureObserversNoCalc()
        {

            // Returns a no-calc evaluation when the observer is not active, or is active without a
            // detection. It returns null only when the observer is active and has detected.
            EvaluatedResult GenerateNoCalc(Components.TemperatureObserver temperatureObserver)
            {
                return temperatureObserver.State != ComponentState.Active || !temperatureObserver.EvaluationDetected ? temperatureObserver.GenerateNoCalcEvaluation() : null;
            }

            // The array is built first, so GenerateNoCalc runs for all five observers, in order
            // from 400 to 1500, before any result is recorded; null entries are dropped.
            foreach (var temperatureEvaluationResult in new[]
            {
                GenerateNoCalc(Application.TemperatureObserver400),
                GenerateNoCalc(Application.TemperatureObserver800),
                GenerateNoCalc(Application.TemperatureObserver1200),
                GenerateNoCalc(Application.TemperatureObserver1400),
                GenerateNoCalc(Application.TemperatureObserver1500),

            }.Where(r => r != null).ToArray())
            {
                // Each observer result is recorded on its own channel number, then added to the
                // calculator and sent.
                Application.Recorder.AddEvaluatedResultToChannel(temperatureEvaluationResult.ChannelNumber, temperatureEvaluationResult);

                Application.Calculator.EvaluatedResults.Add(temperatureEvaluationResult);
                Application.Propagator.SendEvaluatedResult(temperatureEvaluationResult);
            }
        }

        protected void HandleWirelessErrors()
        {
            // With LINK_BAD or LINK_BROKEN already set, neither request is sent.
            if (Application.MeasurementData.MeasurementErrorCode != ErrorCode.LINK_BAD && 
                Application.MeasurementData.MeasurementErrorCode != ErrorCode.LINK_BROKEN)
            {
                /*
                 * There are two wireless channels to be checked: the temperature channel
                 * and the battery voltage channel.
                 */

                // Check whether sufficient temperature samples are received.
                MlgOperationArgumentCjcTemp cjcTemp = new MlgOperationArgumentCjcTemp
                {
                    Place = Application.Place,
                    UpdateInApplication = true
                };
                // The CJC temperature request for this place is executed first, then the battery
                // status request.
                MlgClientManager.Instance.Execute(cjcTemp);

                // When low battery in probe, send a message to Wireless Display and handle the result.
                MlgOperationArgumentBatteryStatusRequested batteryStatus = new MlgOperationArgumentBatteryStatusRequested { Place = Application.Place };
                MlgClientManager.Instance.Execute(batteryStatus);
            }
        }

        protected void DeactivateComponents()
        {
            // Stops the secondary-channel wait timer, the maximum-measurement timer, all eight
            // quality-level signal analyzers of both channels and the checkmate detector. The
            // primary channel observer and the CJC monitor are not touched here.
            Application.SecondaryChannelWaitTimer.Deactivate();
            Application.MaxMeasurementTimer.Deactivate();
            Application.QualityOneSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityTwoSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityThreeSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityFourSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityOneSignalAnalyzerSecondaryChannel.Deactivate();
            Application.QualityTwoSignalAnalyzerSecondaryChannel.Deactivate();
            Application.QualityThreeSignalAnalyzerSecondaryChannel.Deactivate();
            Application.QualityFourSignalAnalyzerSecondaryChannel.Deactivate();
            Application.PrimaryChannelCheckmateDetector.Deactivate();
        }
        #endregion

        #region Common state change functions
        protected void ShowRedLamp()
        {
            // The lamp path depends on the error code at call time, so a NO_EVALUATION set earlier
            // by TestEvaluationsFound leads to the error branch.
            if (Application.MeasurementData.MeasurementErrorCode == ErrorCode.NO_ERROR)
            {
                // Both parameters are read as int and widened to double; the value named
                // blinkFrequency comes from the HornTime parameter.
                double blinkFrequency = SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.HornTime);
                double blinkDuration = SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.DurationOfRedLampInSeconds);

                Application.ApplicationEndLamp(blinkDuration, blinkFrequency, Application.Propagator.SendLampState, AutomationDataMode.All);
            }
            else
            {
                // The error branch passes the propagator's lamp, wireless-display error and
                // red-blinking senders as callbacks, along with the red-lamp duration and the On
                // and then Off states.
                Application.ApplicationErrorOccured(Application.Propagator.SendLampState, Application.Propagator.SendMeasurementErrorToWirelessDisplay, Application.Propagator.SendRedBlinking, SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.DurationOfRedLampInSeconds), OnOffState.On, OnOffState.Off, false);
            }
        }
        #endregion

        #region Catch else state change functions
        public override CeloxState CjcFailure()
        {
            // A late CJC failure is only logged; the state stays as it is.
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} CjcFailure in {1}", Application.Place.ToString(), this.ToString()),
                CategorySource.ServiceApplication, System.Diagnostics.TraceEventType.Information, PriorityFilter.Full);

            return this;
        }

        public override CeloxState AbortApplication(ErrorCode errorCode)
        {
            // An abort in this state is only logged: the same state is returned and no error code
            // is changed here.
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} AbortApplication in {1}",
                Application.Place.ToString(), this.ToString()), CategorySource.ServiceApplication, System.Diagnostics.TraceEventType.Information, PriorityFilter.Full);

            return this;
        }
        #endregion

        /// <summary>
        /// Normally MaximumMeasurementTimerExpired expires before this state is reached. No need to act stricly
        /// </summary>
        /// <returns></returns>
        public override CeloxState MaximumMeasurementTimerExpired()
        {
            return this;
        }

        /// <summary>
        /// Returns the same state without logging.
        /// </summary>
        public override CeloxState NewSetIsBeingActivated()
        {
            return this;
        }

        #region implementation details
        protected void SaveMeasurement()
        {
            // save measurement
            Application.MeasurementData.ProbeType = Application.Probe;
            // Probe type and place are written into the measurement data before the work is
            // queued, so the stored record carries them.
            Application.MeasurementData.MeasurementPlace = Application.Place;

            // don't save when service or demo
            if (Application.StoreMeasurement)
            {
                // save measurement data to database
                WorkerThreadCatalog.DatabaseWorker.QueueUserWorkItem((state) =>
                {
                    // save measurement to database
                    Measurement measurement = (Measurement)state;
                    // Runs later on the database worker thread, with the measurement data passed
                    // in as the state object. The save, the maintenance check, the client
                    // notification and the XML export happen in that order.
                    measurement.SaveMeasurement();

                    // check whether database suffered from overload, the number of records is too high by now.
                    if (Measurement.DatabaseMaintenanceRequired())
                    {
                        // The maintenance warning is logged for both Place1 and Place2, whichever
                        // place this measurement belongs to.
                        UserWarningManager.Instance.LogWarning(UserWarningType.DatabaseMaintenanceRequired, General.Place.Places.Place1);
                        UserWarningManager.Instance.LogWarning(UserWarningType.DatabaseMaintenanceRequired, General.Place.Places.Place2);
                    }
                    // Clients are notified only when the save produced a positive id; the XML
                    // export below runs either way.
                    if (measurement.MeasurementId > 0)
                    {
                        var entity = new MeasurementInfoView(measurement, Measurement.GetAllDisplayValuesMeasurements());
                        // PlaceName comes from the configured place information for the
                        // measurement's own place.
                        entity.PlaceName = SystemConfigurator.Instance.GetCurrentPlaceInformation(measurement.MeasurementPlace).PlaceName;
                        MlgClientManager.Instance.Execute(new MlgOperationArgumentMeasurementSaved { MeasurementData = entity });
                    }

                    measurement.SaveToXml();
                }, Application.MeasurementData);
            }

            // Sent right after queueing, without waiting for the worker, and also when
            // StoreMeasurement is false and nothing was saved.
            Application.Propagator.SendStatus(MeasurementState.MeasurementSaved, Application.MeasurementData.Timestamp, ErrorCode.NO_ERROR);
        }
        #endregion
    }
}
