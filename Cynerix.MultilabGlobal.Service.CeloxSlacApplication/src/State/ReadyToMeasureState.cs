/*
 * Idle state before a SLAC measurement starts, entered when the state object is constructed. On
 * entry it starts a background thread that flashes the green lamp, reports ReadyToMeasure and
 * activates the propagator, start delay timer, recorder, channel observers and sample filters.
 * Once the start delay expires the start detector is armed; a detected start moves on to
 * MeasuringState. A wire break, a stop in data acquisition, a new set or an abort makes it stop
 * sample processing, set fault lamps, fire a wire break and stay in this state.
 * EnsureCorrectLampsStatus stops the flashing thread before those lamp changes so its late writes
 * cannot overwrite them.
 */
using System;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State 
{
    /// <summary>
    /// Contains the logic for the ReadyToMeasureState. Thereby all actions which are performed
    /// after activation of the ReadyToMesaure state are specified, 
    /// also all events that the instance listens and reacts to are specified.
    /// </summary>
    public class ReadyToMeasureState : SlacState
    {
        #region Fields

        /// <summary>
        /// Thread running the green flash sequence started in OnEnterState;
        /// EnsureCorrectLampsStatus aborts it if it is still running and then clears it to null.
        /// </summary>
        private System.Threading.Thread _greenLampThread;

        #endregion

        #region Constructors

        /// <summary>
        /// The SlacState base constructor calls OnEnterState, so creating this object already
        /// starts the lamp thread and activates all the components.
        /// </summary>
        public ReadyToMeasureState(SlacApplication application):base(application){}
        
        #endregion

        #region Behavior
        
        /// <summary>
        /// This method is called on entry into the state.
        /// </summary>
        protected override void OnEnterState()
        {
            // Sends green Off to the wireless display first, because the flash sequence below
            // excludes the wireless display from every lamp update.
            Application.Propagator.SendGreenBlinkingToWirelessDisplay(Application.Place, OnOffState.Off, 2);

            // The flashing runs on its own thread so that the sleeps between lamp writes do not
            // block state entry or event handling.
            _greenLampThread = new System.Threading.Thread(() =>
                                                               {
                                                                   // Sequence is green Off, On, Off, On, Off with 225
                                                                   // ms between writes, so it takes about 900 ms and
                                                                   // always ends with green off; yellow stays on and
                                                                   // red blinks throughout.
                                                                   try
                                                                   {
                                                                       // Only this first write leaves the status output
                                                                       // enabled; the later writes also call
                                                                       // SetStatus(false), so only the lamp state changes
                                                                       // while green toggles.
                                                                       Application.Propagator.SendLampState(
                                                                         new Lamps
                                                                             {
                                                                                 Green = OnOffState.Off,
                                                                                 Yellow = OnOffState.On,
                                                                                 Red = OnOffState.Blinking
                                                                             }, OnOffState.Blinking, AutomationDataMode.All.SetWirelessDisplay(false));

                                                                       System.Threading.Thread.Sleep(225);

                                                                       Application.Propagator.SendLampState(
                                                                           new Lamps
                                                                               {
                                                                                   Green = OnOffState.On,
                                                                                   Yellow = OnOffState.On,
                                                                                   Red = OnOffState.Blinking
                                                                               }, OnOffState.Blinking, AutomationDataMode.All.SetStatus(false).SetWirelessDisplay(false));

                                                                       System.Threading.Thread.Sleep(225);

                                                                       Application.Propagator.SendLampState(
                                                                         new Lamps
                                                                             {
                                                                                 Green = OnOffState.Off,
                                                                                 Yellow = OnOffState.On,
                                                                                 Red = OnOffState.Blinking
                                                                             }, OnOffState.Blinking, AutomationDataMode.All.SetStatus(false).SetWirelessDisplay(false));

                                                                       System.Threading.Thread.Sleep(225);

                                                                       Application.Propagator.SendLampState(
                                                                           new Lamps
                                                                               {
                                                                                   Green = OnOffState.On,
                                                                                   Yellow = OnOffState.On,
                                                                                   Red = OnOffState.Blinking
                                                                               }, OnOffState.Blinking, AutomationDataMode.All.SetStatus(false).SetWirelessDisplay(false));

                                                                       System.Threading.Thread.Sleep(225);

                                                                       Application.Propagator.SendLampState(
                                                                         new Lamps
                                                                             {
                                                                                 Green = OnOffState.Off,
                                                                                 Yellow = OnOffState.On,
                                                                                 Red = OnOffState.Blinking
                                                                             }, OnOffState.Blinking, AutomationDataMode.All.SetStatus(false).SetWirelessDisplay(false));
                                                                   }
                                                                   catch (System.Threading.ThreadAbortException exception)
                                                                   {
                                                                       // Reached when EnsureCorrectLampsStatus aborts this
                                                                       // thread partway through the sequence; the abort is
                                                                       // logged rather than left unhandled.
                                                                       MlgLogger.Instance.WriteLogEntryAssync(exception, " OnEnterState() ");
                                                                   }
                                                                       catch (Exception exception)
                                                                   {
                                                                       // Any other failure while sending lamp states is
                                                                       // logged here, so it cannot escape the thread.
                                                                       MlgLogger.Instance.WriteLogEntryAssync(exception, " OnEnterState() ");
                                                                   }
                                                               });

            _greenLampThread.Start();

            MlgLogger.Instance.WriteLogEntryAssync("Celox slac green lamp blinking thread started", CategorySource.DataTransmission);

            //Change the Status.
            MlgClientManager.Instance.Execute(new MlgOperationArgumentTelegramApplicationType { Place = Application.Place, CurrentApplicationType = TelegramApplicationType.ApplicationTypeSlagOxygen } );
            
            // Clients see ReadyToMeasure only after the lamp thread has been started.
            Application.Propagator.SendStatus(MeasurementState.ReadyToMeasure, DateTime.Now);

            Application.Propagator.Activate();

            // The start detector is not activated here; StartDelayExpired arms it once this timer
            // fires, so no start can be detected during the delay.
            Application.StartDelayTimer.Activate();

            Application.Recorder.Activate();

            Application.ChannelObserver.Activate();

            Application.ShortCircuitChannelObserver.Activate();

            Application.PrimarySampleFilter.Activate();

            Application.SecondarySampleFilter.Activate();
        }

        #region Start Delay

        /// <summary>
        /// Arms the start detector and stops the delay timer so this event is not raised again, and
        /// keeps the current state.
        /// </summary>
        public override SlacState StartDelayExpired()
        {
            Application.StartDetector.Activate();

            Application.StartDelayTimer.Deactivate();

            return this;
        }

        #endregion

        #region Wire Break

        /// <summary>
        /// Handles a wire break while waiting for the start: stops the flash thread and sample
        /// processing, claims lamp control for this place, then schedules two one-shot lamp
        /// changes.
        /// </summary>
        public override SlacState WireBreak()
        {
            // Run before any lamp write so that a still-running flash thread cannot overwrite the
            // fault lamps set below.
            EnsureCorrectLampsStatus();

            Application.StopProcessingSamples();

            // start send the status to the screen
            Application.Propagator.SendStatus(MeasurementState.NoMeasurement, DateTime.Now);

            // acquire the lamp setting master
            RedLampControlManager.SetMaster(Application.Place, Application.UniqueApplicationGuid);

            // first switch on the appropriate lamps immediately
            Application.Propagator.SendLampState(new Lamps
                                                     {
                                                         Green = OnOffState.On,
                                                         Red = OnOffState.Off,
                                                         Yellow = OnOffState.On
                                                     }, OnOffState.Off);

            // Interval is a configured number of seconds converted to milliseconds; for example, a
            // value of 5 gives 5000 ms.
            var redLampTimer = new System.Timers.Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.PeriodBeforeProbeWithdrawalWarningIndicatorInSec) * 1000);
            // With AutoReset false the timer fires once, and its handler disposes it.
            redLampTimer.AutoReset = false;
            redLampTimer.Elapsed += (sender, args) =>
            {
                // From here on the handler only sends lamps if this application still holds lamp
                // control for the place.
                redLampTimer.Stop(); // stop the timer if not yet stopped
                // check if we are still the one that controls the lamps
                // if so apply the correct lamp configuration based on the detected error
                // this ensures that not the lamps of another application on the same place are influenced
                var currentMaster = RedLampControlManager.GetMaster(Application.Place);
                // SetMaster stored this application's GUID above. If another application on the
                // same place has since become master, the lamps stay as that application left
                // them.
                if (RedLampControlManager.GetMaster(Application.Place).Equals(Application.UniqueApplicationGuid))
                    Application.Propagator.SendLampState(new Lamps
                    {
                        Green = OnOffState.Blinking,
                        Red = OnOffState.On,
                        Yellow = OnOffState.On
                    }, OnOffState.Blinking);
                // Disposing inside the handler releases the timer after its single run, because
                // nothing else keeps a reference to it.
                redLampTimer.Dispose();
            };
            // The constructor does not start a System.Timers.Timer, so this call is needed for the
            // warning to fire at all.
            redLampTimer.Start();

            // Horn starts (independent from lamp master)
            var hornTimer = new System.Timers.Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.PeriodBeforeHornInSec) * 1000);
            // Fires once, after the configured horn period, which is converted from seconds to
            // milliseconds like the lamp timer.
            hornTimer.AutoReset = false;
            hornTimer.Elapsed += (sender, args) =>
            {
                hornTimer.Stop(); // stop the timer if not yet stopped
                // check if we are still the one that controls the lamps
                // if so suppress all lamps before the red led starts signaling an error condition
                var currentMaster = RedLampControlManager.GetMaster(Application.Place);
                // Uses the same master check as the lamp timer: all three lamps are set to
                // blinking only while this application still owns lamp control.
                if (RedLampControlManager.GetMaster(Application.Place).Equals(Application.UniqueApplicationGuid))
                    Application.Propagator.SendLampState(new Lamps
                    {
                        Green = OnOffState.Blinking,
                        Red = OnOffState.Blinking,
                        Yellow = OnOffState.Blinking
                    }, OnOffState.On);
                // Disposed inside its own handler after the single run, as with the lamp timer.
                hornTimer.Dispose();
            };
            hornTimer.Start();

            // switch to application wirebreak
            Application.FireWireBreak(0, true, true);

            // Stays in ReadyToMeasure; the two timers keep running after this method returns.
            return this;
        }


        #endregion

        #region Data Aquisition Stopped

        /// <summary>
        /// Critical error during data aquisition. Change application color code and 
        /// switch into corresponding state. Then automatically send an error  to the system.
        /// </summary>
        public override SlacState DataAquisitionStopped()
        {
            // Stops the flash thread and sets the base lamp state before all three lamps are
            // switched on.
            EnsureCorrectLampsStatus();

            // Sample processing stops before the lamps and FireWireBreak, so no further samples
            // are handled during the fault.
            Application.StopProcessingSamples();

            // no stop lamp blinking and indicate communication error on the lamps
            Application.Propagator.SendLampState(new Lamps
                                                     {
                                                         Green = OnOffState.On,
                                                         Red = OnOffState.On,
                                                         Yellow = OnOffState.On
                                                     }, OnOffState.On);

            // switch to application wirebreak
            Application.FireWireBreak(0, false, false);           

            // Stays in ReadyToMeasure after signalling the fault.
            return this;
        }

        #endregion

        #region New Set Is Being Activated

        /// <summary>
        /// Uses the same sequence as DataAquisitionStopped but calls FireWireBreak with both flags
        /// set to true.
        /// </summary>
        public override SlacState NewSetIsBeingActivate()
        {
            // Stops the flash thread first so the all-on lamp state below is the last one written.
            EnsureCorrectLampsStatus();

            // Sample processing stops before the new set takes over.
            Application.StopProcessingSamples();

            // no stop lamp blinking and indicate communication error on the lamps
            Application.Propagator.SendLampState(new Lamps
                                                     {
                                                         Green = OnOffState.On,
                                                         Red = OnOffState.On,
                                                         Yellow = OnOffState.On
                                                     }, OnOffState.On);

            // switch to application wirebreak
            Application.FireWireBreak(0, true, true);

            // Stays in ReadyToMeasure after signalling.
            return this;
        }

        #endregion

        #region StartDetected

        /// <summary>
        /// The start detector indicates that the start of the circle has occured. 
        /// Therefore swith to the next state that begins the measurement of the circle.
        /// </summary>
        public override SlacState StartDetected()
        {
            // Stops the flash thread before the transition, because MeasuringState sets its own
            // lamps on entry and the thread must not overwrite them.
            EnsureCorrectLampsStatus();

            // Constructing MeasuringState runs its entry logic immediately, which starts the
            // measurement.
            return new MeasuringState(Application);
        }
        #endregion

        /// <summary>
        /// An abort is handled exactly like a stop in data acquisition: the same lamps, the same
        /// FireWireBreak call, and the state stays the same.
        /// </summary>
        public override SlacState AbortApplication(ErrorCode errorCode)
        {
            // The given error code is not passed on; DataAquisitionStopped takes no error code.
            return DataAquisitionStopped();
        }

        /// <summary>
        /// Aborting evaluation happens during measurement. So switching into WaitingProbeRemovalState happens here also.
        /// </summary>
        public override SlacState EvaluationDetectionAborted()
        {
            // Stops the maximum measurement timer before the transition, as MeasuringState does
            // for the same event.
            Application.MaxSlacMeasurementTimer.Deactivate();

            // This path goes straight to WaitingProbeRemovalState without calling
            // EnsureCorrectLampsStatus.
            return new WaitingProbeRemovalState(Application);
        }

        #endregion

        /// <summary>
        /// Called by every handler that leaves the ready lamps. It stops the flash thread and then
        /// sets green off, red on and yellow on, with the status output disabled.
        /// </summary>
        private void EnsureCorrectLampsStatus()
        {
            #region Reset green lamp thread if not aborted.

            // Thread errors are caught and logged, so the lamp update below always runs.
            try
            {
                // Join with 1 ms returns false only if the thread is still running after that
                // wait; a thread that has already finished is not aborted.
                if (_greenLampThread != null
                    && _greenLampThread.IsAlive
                    && !_greenLampThread.Join(TimeSpan.FromMilliseconds(1))) //thread is still running. Abort it.
                {
                    // The abort lands in the lamp thread's ThreadAbortException handler, which
                    // logs it.
                    _greenLampThread.Abort();
                }
            }
            catch (Exception exception)
            {
                // A failure while stopping the thread is logged and does not stop the lamp reset.
                MlgLogger.Instance.WriteLogEntryAssync(exception, " EnsureCorrectLampsStatus() ");
            }

            // Setting the field to null makes later calls skip the thread check, so calling this
            // method more than once is harmless.
            _greenLampThread = null;
            #endregion

            // Runs after the thread has been stopped, so this state is not overwritten by a late
            // flash write.
            Application.Propagator.SendLampState(new Lamps
                                                     {
                                                         Green = OnOffState.Off,
                                                         Red = OnOffState.On,
                                                         Yellow = OnOffState.On
                                                     }, OnOffState.On, AutomationDataMode.All.SetStatus(false));
        }
    }
}
