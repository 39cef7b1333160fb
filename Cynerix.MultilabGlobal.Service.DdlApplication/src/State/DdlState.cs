/*
 * Runs a DDL measurement at one place as a state machine in which each event method returns the
 * state that handles the next event. Constructing a state calls its OnEnterState at once, so
 * creating the returned object is what performs that state's entry actions. ReadyToMeasure signals
 * readiness with lamps and telegrams and activates the propagator, recorder and validator. A valid
 * probe then leads to WaitingSlagDetectState, and an invalid one leads straight to
 * WaitingProbeRemovalState. WaitingProbeRemovalState finishes the measurement with calculation,
 * channel checks and end or error lamps, and on PostBufferingDone it stores the data and reports
 * ready again. Every state works on one shared DdlApplication, which carries the measurement data,
 * timers, notifiers and propagator between states.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.Components;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.UserWarnings;
using ApplicationStateBase = Cynerix.MultilabGlobal.Service.General.State.ApplicationStateBase;
using CalculationType = Cynerix.MultilabGlobal.Service.Components.PostCalculator.CalculationType;

namespace Cynerix.MultilabGlobal.Service.DdlApplication.State
{
    /// <summary>
    /// Base for every DDL state. Each event has a virtual handler that throws
    /// NotValidStateException naming the event and this state's ToString, so a subclass accepts an
    /// event only by overriding it. Callers replace their current state with the returned object.
    /// Returning this keeps the state without running its entry actions again.
    /// </summary>
    public abstract class DdlState : ApplicationStateBase
    {
        #region attribute

        /// <summary>
        /// Shared application context. It is assigned once in the constructor and exposed
        /// read-only, and every state reads and changes the measurement through it.
        /// </summary>
        private DdlApplication _application;


        #endregion attribute

        #region get set

        public DdlApplication Application
        {
            get { return _application; }
        }

        #endregion get set

        /// <summary>
        /// The field is assigned before OnEnterState because entry actions use Application.
        /// OnEnterState runs inside this base constructor, so a subclass constructor body runs only
        /// after the entry actions have finished.
        /// </summary>
        public DdlState(DdlApplication application)
        {
            _application = application;
            OnEnterState();
        }


        #region abstract method

        /// <summary>
        /// Entry actions of the state. They are invoked by the base constructor, not by callers.
        /// </summary>
        public abstract void OnEnterState();

        #endregion

        #region public method

        public virtual DdlState InvalidDdlProbeDetected()
        {
            throw new NotValidStateException(string.Format("InvalidDdlProbeDetected is not valid inside this state = {0}",
                    ToString())
                );
        }

        public virtual DdlState ValidDdlProbeDetected()
        {
            throw new NotValidStateException(string.Format("ValidDdlProbeDetected is not valid inside this state = {0}",
                    ToString())
                );
        }

        public virtual DdlState SlagSteelTravelTimeout()
        {
            throw new NotValidStateException(string.Format("SlagSteelTravelTimeout is not valid inside this state = {0}",
                    ToString())
                );
        }

        public virtual DdlState SteelLevelDetected()
        {
            throw new NotValidStateException(string.Format("SteelLevelDetected is not valid inside this state = {0}",
                    ToString())
                );
        }

        public virtual DdlState SlagLevelDetected()
        {
            throw new NotValidStateException(string.Format("SlagLevelDetected is not valid inside this state = {0}",
                    ToString())
                );
        }

        public virtual DdlState PostBufferingDone()
        {
            throw new NotValidStateException(string.Format("PostBufferingDone is not valid inside this state = {0}",
                    ToString())
                );
        }

        public virtual DdlState WireBreak()
        {
            throw new NotValidStateException(string.Format("WireBreak is not valid inside this state = {0}",
                    ToString())
                );
        }

        public virtual DdlState DataAquisitionStopped()
        {
            throw new NotValidStateException(string.Format("DataAquisitionStopped is not valid inside this state = {0}",
                    ToString())
                );
        }

        public virtual DdlState NewSetIsBeingActivated()
        {
            throw new NotValidStateException(string.Format("NewSetIsBeingActivated is not valid inside this state = {0}",
                    ToString())
                );
        }


        public virtual DdlState DetectLancePositionTimeout()
        {
            throw new NotValidStateException(string.Format("DetectLancePositionTimeout is not valid inside this state = {0}",
                    ToString())
                );
        }
        #endregion
    }

    /// <summary>
    /// Idle state that waits for a probe. It accepts probe detection and treats level events and
    /// stopped acquisition as a wire break, after which it stays in place. It throws on
    /// SlagSteelTravelTimeout, PostBufferingDone and DetectLancePositionTimeout.
    /// </summary>
    public class ReadyToMeasure : DdlState
    {
        public ReadyToMeasure(DdlApplication application)
            : base(application)
        {
        }

        public override void OnEnterState()
        {
            // IsValidProbe selects the display pattern: a valid probe gives Off with blink code 4,
            // and an invalid one gives On with blink code 5. The same flag decides how
            // BlinkGreenLamp ends.
            var onOffState = Application.IsValidProbe ? OnOffState.Off : OnOffState.On;
            byte blinkCode = onOffState == OnOffState.Off ? (byte)4 : (byte)5;
            Application.Propagator.SendGreenBlinkingToWirelessDisplay(Application.Place, onOffState, blinkCode);

            // The blink sequence sleeps for about two seconds in total, so it runs on its own
            // thread and the remaining entry actions go ahead without waiting for it.
            var lampThread = new Thread(BlinkGreenLamp);
            lampThread.Start();
            MlgLogger.Instance.WriteLogEntryAssync(
                "DDL green lamp blinking thread started",
                CategorySource.DdlApplication,
                TraceEventType.Information,
                PriorityFilter.All);
            MlgClientManager.Instance.Execute(new MlgOperationArgumentTelegramApplicationType
            {
                Place = Application.Place,
                CurrentApplicationType = TelegramApplicationType.ApplicationTypeSteelSlagLevel
            });

            Application.Propagator.SendStatus(MeasurementState.ReadyToMeasure, DateTime.Now, ErrorCode.NO_ERROR);

            // Propagator, recorder and validator are activated only after the ReadyToMeasure
            // status has been sent.
            Application.Propagator.Activate();
            Application.Recorder.Activate();
            Application.CurrentValidator.Activate();
        }

        /// <summary>
        /// Toggles the green lamp nine times at 225 ms intervals, about 2025 ms in all. The
        /// sequence starts and ends with Off, which gives four On pulses.
        /// </summary>
        private void BlinkGreenLamp()
        {
            // Die Lampe blinkt grün

            Application.Propagator.SendLampState(new Lamps
                                                 {
                                                     Green = OnOffState.Off,
                                                     Yellow = OnOffState.UnChanged,
                                                     Red = OnOffState.UnChanged
                                                 }, OnOffState.UnChanged, AutomationDataMode.All.SetWirelessDisplay(false));
            // The first Off uses AutomationDataMode.All with the wireless display flag cleared.
            // Every later toggle uses None with only the Dio flag set. The wireless display gets
            // its own blink command in OnEnterState.
            Thread.Sleep(225);

            Application.Propagator.SendLampState(new Lamps
                                                 {
                                                     Green = OnOffState.On,
                                                     Yellow = OnOffState.UnChanged,
                                                     Red = OnOffState.UnChanged
                                                 }, OnOffState.UnChanged, AutomationDataMode.None.SetDio(true));
            Thread.Sleep(225);

            Application.Propagator.SendLampState(new Lamps
                                                 {
                                                     Green = OnOffState.Off,
                                                     Yellow = OnOffState.UnChanged,
                                                     Red = OnOffState.UnChanged
                                                 }, OnOffState.UnChanged, AutomationDataMode.None.SetDio(true));
            Thread.Sleep(225);

            Application.Propagator.SendLampState(new Lamps
                                                 {
                                                     Green = OnOffState.On,
                                                     Yellow = OnOffState.UnChanged,
                                                     Red = OnOffState.UnChanged
                                                 }, OnOffState.UnChanged, AutomationDataMode.None.SetDio(true));
            Thread.Sleep(225);

            Application.Propagator.SendLampState(new Lamps
                                                 {
                                                     Green = OnOffState.Off,
                                                     Yellow = OnOffState.UnChanged,
                                                     Red = OnOffState.UnChanged
                                                 }, OnOffState.UnChanged, AutomationDataMode.None.SetDio(true));
            Thread.Sleep(225);

            Application.Propagator.SendLampState(new Lamps
                                                 {
                                                     Green = OnOffState.On,
                                                     Yellow = OnOffState.UnChanged,
                                                     Red = OnOffState.UnChanged
                                                 }, OnOffState.UnChanged, AutomationDataMode.None.SetDio(true));
            Thread.Sleep(225);

            Application.Propagator.SendLampState(new Lamps
                                                 {
                                                     Green = OnOffState.Off,
                                                     Yellow = OnOffState.UnChanged,
                                                     Red = OnOffState.UnChanged
                                                 }, OnOffState.UnChanged, AutomationDataMode.None.SetDio(true));
            Thread.Sleep(225);

            Application.Propagator.SendLampState(new Lamps
                                                 {
                                                     Green = OnOffState.On,
                                                     Yellow = OnOffState.UnChanged,
                                                     Red = OnOffState.UnChanged
                                                 }, OnOffState.UnChanged, AutomationDataMode.None.SetDio(true));
            Thread.Sleep(225);

            Application.Propagator.SendLampState(new Lamps
                                                 {
                                                     Green = OnOffState.Off,
                                                     Yellow = OnOffState.UnChanged,
                                                     Red = OnOffState.UnChanged
                                                 }, OnOffState.UnChanged, AutomationDataMode.None.SetDio(true));
            Thread.Sleep(225);

            // After the sequence the lamp stays off for a valid probe. Without a valid probe it is
            // switched on once more and left lit.
            if (!Application.IsValidProbe)
            {
                // if we do not have a valid probe, 
                // the green lap should blink a second time
                Application.Propagator.SendLampState(new Lamps
                {
                    Green = OnOffState.On,
                    Yellow = OnOffState.UnChanged,
                    Red = OnOffState.UnChanged
                }, OnOffState.UnChanged, AutomationDataMode.None.SetDio(true));
            }
        }

        /// <summary>
        /// An invalid probe marks channel 0 with UNSUPPORTED_PROBE. The station then goes straight
        /// to WaitingProbeRemovalState, whose entry runs the calculation and the error lamp
        /// handling.
        /// </summary>
        public override DdlState InvalidDdlProbeDetected()
        {
            Application.IsValidProbe = false;
            // Any LogError warning for this place is cleared before the unsupported-probe error is
            // reported.
            UserWarningManager.Instance.RemoveWarning(UserWarningType.LogError, Application.Place);

            Application.MeasurementData.SetChannelError(0, ErrorCode.UNSUPPORTED_PROBE);
            Application.Propagator.SendApplicationError(ErrorCode.UNSUPPORTED_PROBE);
            // Constructing the state runs its entry actions immediately, so calculation and lamps
            // are handled before this method returns.
            return new WaitingProbeRemovalState(Application);
        }

        public override DdlState ValidDdlProbeDetected()
        {
            // The observer is activated before WaitingSlagDetectState is constructed, so it is
            // already running when that state's entry actions execute.
            Application.Observer.Activate();
            return new WaitingSlagDetectState(Application);
        }

        public override DdlState SlagLevelDetected()
        {
            // A level event while still waiting for probe detection is handled exactly like a wire
            // break.
            return WireBreak();
        }

        public override DdlState SteelLevelDetected()
        {
            return WireBreak();
        }

        /// <summary>
        /// Aborts the measurement but returns this, so the station stays in ReadyToMeasure and
        /// OnEnterState is not run again. IsValidProbe is left false.
        /// </summary>
        public override DdlState WireBreak()
        {
            Application.IsValidProbe = false;
            Application.StopProcessingSamples();
            Application.Propagator.SendStatus(MeasurementState.NoMeasurement, DateTime.Now, ErrorCode.NO_ERROR);
            // Red-lamp duration in seconds from the place configuration, passed as the error lamp
            // timeout.
            var errorTimeout = SystemConfigurator.Instance.GetParameterValue<int>(Application.Place,
                ParameterName.DurationOfRedLampInSeconds);
            Application.ApplicationErrorOccured(Application.Propagator.SendLampState,
                Application.Propagator.SendMeasurementErrorToWirelessDisplay,
                Application.Propagator.SendRedBlinking,
                errorTimeout, OnOffState.On, OnOffState.On, false);
            MlgClientManager.Instance.Execute(
                new MlgOperationArgumentStopSearchingBathLevel
                {
                    Place = Application.Place
                });

            Application.PrimaryChannelNotifier.RemovePlcHandler();
            Application.SecondaryChannelNotifier.RemovePlcHandler();
            return this;
        }

        public override DdlState DataAquisitionStopped()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                string.Format("Place {0} {1} in {2}",
                    Application.Place,
                    "DataAquisitionStopped",
                    ToString()),
                CategorySource.MeasurementApplication,
                TraceEventType.Information,
                PriorityFilter.Application);

            // Raises the application's wire-break notification for channel 0, then runs the same
            // teardown as a real wire break.
            Application.FireWireBreak(0, true, false);
            return WireBreak();
        }

        public override DdlState NewSetIsBeingActivated()
        {
            // Activating a new set in this state is treated as stopped acquisition, which logs the
            // event and ends in WireBreak.
            return DataAquisitionStopped();
        }
    }

    /// <summary>
    /// End phase, reached after a measurement or an invalid probe. Entry finishes evaluation and
    /// lamps, and only PostBufferingDone does further work. NewSetIsBeingActivated,
    /// DetectLancePositionTimeout and SteelLevelDetected are ignored, and every other event throws.
    /// </summary>
    public class WaitingProbeRemovalState : DdlState
    {
        public WaitingProbeRemovalState(DdlApplication application) : base(application)
        {
        }

        public override void OnEnterState()
        {
            // The bath-level search and the observer are both stopped before the
            // end-of-measurement calculation runs.
            MlgClientManager.Instance.Execute(
                new MlgOperationArgumentStopSearchingBathLevel
                {
                    Place = Application.Place
                });

            Application.Observer.Deactivate();

            // A null or empty result list is skipped. The PostCalculationFinished status is sent
            // in either case.
            var results = Application.Calculator.DoCalculation(CalculationType.EndOfMeasurement);
            if (results != null && results.Count > 0)
            {
                results.ForEach(c => Application.MeasurementData.AddCalculatedResult(c));
                Application.Propagator.SendCalculatedResult(results);
            }

            Application.Propagator.SendStatus(MeasurementState.PostCalculationFinished, DateTime.Now, ErrorCode.NO_ERROR);

            var arg = new MlgOperationArgumentDisableDDL { Place = Application.Place };
            MlgClientManager.Instance.Execute(arg);

            // The per-channel check runs only while no error is recorded yet. This keeps an
            // earlier error code, such as UNSUPPORTED_PROBE, from being overwritten.
            if (Application.MeasurementData.MeasurementErrorCode == ErrorCode.NO_ERROR)
            {
                // let us make sure if each probe has its calculated results.
                int channelId = 0;
                // channelId advances for every channel, including skipped Undefined ones, so it
                // always equals the channel's position. Example: for Steel with one result, Slag
                // with none and Undefined with none, only index 1 is marked NO_EVALUATION. Each
                // failing channel sends its own application error, so two failing channels send it
                // twice.
                foreach (var channel in Application.MeasurementData.Channels)
                {
                    // A channel of known type that has no evaluated result turns the whole
                    // measurement into NO_EVALUATION. Unknown channels are not checked.
                    if (channel.ChannelType != ChannelType.Undefined && channel.EvaluatedResults.Count == 0)
                    {
                        // raise an error here
                        Application.MeasurementData.MeasurementErrorCode = ErrorCode.NO_EVALUATION;
                        Application.MeasurementData.SetChannelError(channelId, ErrorCode.NO_EVALUATION);
                        Application.Propagator.SendApplicationError(ErrorCode.NO_EVALUATION);
                    }
                    channelId++;
                }
            }

            // The red-lamp duration is read for both branches. The success branch passes it to
            // ApplicationEndLamp together with HornTime.
            var errorTimeout = SystemConfigurator.Instance.GetParameterValue<int>(Application.Place,
                ParameterName.DurationOfRedLampInSeconds);

            // This check runs again after the loop. An error set by the loop or earlier, such as
            // UNSUPPORTED_PROBE, selects the red error lamps instead of the end lamp.
            if (Application.MeasurementData.MeasurementErrorCode == ErrorCode.NO_ERROR)
            {
                var endTimeout = SystemConfigurator.Instance.GetParameterValue<int>(Application.Place,
                    ParameterName.HornTime);

                Application.ApplicationEndLamp(errorTimeout, endTimeout, Application.Propagator.SendLampState,
                    AutomationDataMode.All);
            }
            else
            {
                Application.ApplicationErrorOccured(Application.Propagator.SendLampState,
                    Application.Propagator.SendMeasurementErrorToWirelessDisplay,
                    Application.Propagator.SendRedBlinking,
                    errorTimeout, OnOffState.On, OnOffState.On, false);
            }
            Application.Propagator.SendTransmissionComplete();

            // Probe type and place are written into the measurement data here, before
            // PostBufferingDone stores it.
            Application.MeasurementData.ProbeType = Application.Probe;
            Application.MeasurementData.MeasurementPlace = Application.Place;
            // Recording stops, both timers are deactivated and both PLC handlers are removed,
            // leaving PostBufferingDone as the remaining step.
            Application.Recorder.StopRecording();
            Application.SteelSlagTravelTimeoutTimer.Deactivate();
            Application.WaitForSteelLancePositionTimer.Deactivate();
            Application.PrimaryChannelNotifier.RemovePlcHandler();
            Application.SecondaryChannelNotifier.RemovePlcHandler();
        }

        /// <summary>
        /// Fetches trailing samples, stores the measurement in the background, reports ready again
        /// and returns this.
        /// </summary>
        public override DdlState PostBufferingDone()
        {
            // Fetches the wired DDL samples after the last sample index held by channel 0 and adds
            // them to the recorder. Channel 0 must hold at least one sample here, because an empty
            // list makes the lookup use index -1.
            if (Application.MeasurementStarted)
            {
                AdsManager.GetWiredDDLSamples(Application.Place,
                    Application.MeasurementData.Channels[0].Samples[Application.MeasurementData.Channels[0].Samples.Count - 1].SampleIndex)
                    .ForEach(s => Application.Recorder.AddSample(s));
            }
            Application.Propagator.SendStatus(MeasurementState.NoMeasurement, Application.MeasurementData.Timestamp, ErrorCode.NO_ERROR);
            // Saving runs on the database worker with MeasurementData as its state object, so the
            // status, ADC reset and done notification below do not wait for it.
            if (Application.StoreMeasurement)
            {
                WorkerThreadCatalog.DatabaseWorker.QueueUserWorkItem(state =>
                {
                    var measurement = (Measurement)state;
                    measurement.SaveMeasurement();

                    // Test on Measurement limit reached
                    if (Measurement.DatabaseMaintenanceRequired())
                    {
                        // The maintenance warning is logged for both Places.All and Places.Undefined.
                        UserWarningManager.Instance.LogWarning(UserWarningType.DatabaseMaintenanceRequired, Places.All);
                        UserWarningManager.Instance.LogWarning(UserWarningType.DatabaseMaintenanceRequired, Places.Undefined);
                    }
                    // Clients are told about the saved measurement only when saving produced a
                    // positive id. The XML export runs either way.
                    if (measurement.MeasurementId > 0)
                    {
                        var newMeasurement = new MeasurementInfoView(measurement, Measurement.GetAllDisplayValuesMeasurements());
                        newMeasurement.PlaceName = SystemConfigurator.Instance.GetCurrentPlaceInformation(measurement.MeasurementPlace).PlaceName;
                        MlgClientManager.Instance.Execute(new MlgOperationArgumentMeasurementSaved { MeasurementData = newMeasurement });
                    }
                    measurement.SaveToXml();
                }, Application.MeasurementData);

            }
            // NoMeasurement and then ReadyToMeasure are both sent with the measurement's own
            // timestamp, not the current time.
            Application.Propagator.SendStatus(MeasurementState.ReadyToMeasure, Application.MeasurementData.Timestamp, ErrorCode.NO_ERROR);
            Application.ResetAdc();
            Application.FireApplicationDone();
            Application.StopProcessingSamples();
            return this;
        }

        /// <summary>
        /// New-set activation, lance-position timeout and steel-level events are ignored here and
        /// keep this state.
        /// </summary>
        public override DdlState NewSetIsBeingActivated()
        {
            return this;
        }

        public override DdlState DetectLancePositionTimeout()
        {
            return this;
        }

        public override DdlState SteelLevelDetected()
        {
            return this;
        }
    }
}
