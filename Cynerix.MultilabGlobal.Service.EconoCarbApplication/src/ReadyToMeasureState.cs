/*
 * Handles events while the econocarb application waits for a measurement to begin. Entering the
 * state lights the lamps, reports the carbon application type and ready status, and activates the
 * detectors, recorder and observers. A secondary-channel start detection moves the application to
 * the measuring state. A wire break or CJC failure stops sample processing, raises the red lamp
 * and the second lamp-state signal, and starts two one-shot timers that later switch them off.
 * Data acquisition stop, abort and new-set activation stop processing and clear all lamps.
 */
namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    using System;
    using System.Timers;

    using Clients.Classes;

    using EconoCarbApplication.Application;

    using General.Argument;
    using General.Enums;
    using General.Exception.ErrorHandling;
    using General.Lamp;
    using General.State;
    using General.Utils;

    /// <summary>
    /// Ready to measure state
    /// </summary>
    public class ReadyToMeasureState : EconoCarbState
    {
        /// <summary>
        /// on the enty of the state
        /// </summary>
        /// <param name="Application"></param>
        public override void OnEnter(EconoCarbApplication Application)
        {
            // Blue and green on with yellow off signal readiness; red and the second signal are
            // left unchanged.
            Application.Propagator.SendLampState(new Lamps { Blue = OnOffState.On, Green = OnOffState.On, Red = OnOffState.UnChanged, Yellow = OnOffState.Off }, OnOffState.UnChanged);

            MlgClientManager.Instance.Execute(new MlgOperationArgumentTelegramApplicationType { Place = Application.Place, CurrentApplicationType = TelegramApplicationType.ApplicationTypeCarbon });

            // The status goes out before the components are activated, so the ready state is
            // reported before any detection can fire.
            Application.Propagator.SendStatus(MeasurementState.ReadyToMeasure, DateTime.Now);
            Application.Propagator.Activate();
            Application.StartDetectorSecondaryChannel.Activate();
            Application.Recorder.Activate();
            Application.SecondaryChannelObserver.Activate();
            Application.SecondaryTempChannelObserver.Activate();
            Application.PrimaryChannelObserver.Activate();
            Application.CjcStateMonitor.Activate();
        }

        /// <summary>
        /// Start detected secondary channel
        /// </summary>
        /// <param name="Application"></param>
        public override void StartDetectedSecondaryChannel(EconoCarbApplication Application)
        {
            // Assigning a new state object is how this application switches state; later events
            // are handled by the measuring state.
            Application.State = new MeasuringState();
        }

        /// <summary>
        /// Wire break received
        /// </summary>
        /// <param name="Application"></param>
        public override void WireBreakSecondaryChannel(EconoCarbApplication Application)
        {
            Application.StopProcessingSamples();

            Application.Propagator.SendStatus(MeasurementState.NoMeasurement, DateTime.Now);

            // This application claims red-lamp ownership for its place, so the timers below can
            // tell whether another application has taken it over since.
            RedLampControlManager.SetMaster(Application.Place, Application.UniqueApplicationGuid);
            Application.Propagator.SendLampState(
                new Lamps { Blue = OnOffState.Off, Green = OnOffState.Off, Red = OnOffState.On, Yellow = OnOffState.Off },
                OnOffState.On);
            // The parameter is in seconds and the timer takes milliseconds, e.g. 5 seconds gives
            // 5000 ms; System.Timers.Timer rejects an interval of zero or less, so the parameter
            // must be positive.
            var redLampTimer = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.DurationOfRedLampInSeconds) * 1000);
            // AutoReset false makes the timer fire only once.
            redLampTimer.AutoReset = false;
            redLampTimer.Elapsed += (sender, args) =>
                {
                    redLampTimer.Stop();

                    var masterId = RedLampControlManager.GetMaster(Application.Place);
                    // The red lamp is switched off only if this application is still the owner for
                    // its place, so a newer owner's red lamp stays lit.
                    if (RedLampControlManager.GetMaster(Application.Place).Equals(Application.UniqueApplicationGuid))
                    {
                        Application.Propagator.SendLampState(
                            new Lamps { Blue = OnOffState.UnChanged, Green = OnOffState.UnChanged, Red = OnOffState.Off, Yellow = OnOffState.UnChanged },
                            OnOffState.UnChanged);
                    }

                    // The handler disposes its own timer, since nothing else keeps a reference to
                    // it.
                    redLampTimer.Dispose();
                };
            redLampTimer.Start();

            // Same one-shot pattern as the red lamp timer, using the HornTime parameter in
            // seconds; on expiry it switches off only the second lamp-state signal.
            var hornTimer = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.HornTime) * 1000);
            hornTimer.AutoReset = false;
            hornTimer.Elapsed += (sender, args) =>
                {
                    hornTimer.Stop();
                    var masterId = RedLampControlManager.GetMaster(Application.Place);
                    // As with the red lamp, only the current owner for the place switches the
                    // signal off.
                    if (RedLampControlManager.GetMaster(Application.Place).Equals(Application.UniqueApplicationGuid))
                    {
                        Application.Propagator.SendLampState(
                            new Lamps { Blue = OnOffState.UnChanged, Green = OnOffState.UnChanged, Red = OnOffState.UnChanged, Yellow = OnOffState.UnChanged },
                            OnOffState.Off);
                    }

                    hornTimer.Dispose();
                };
            hornTimer.Start();

            Application.FireWireBreak(EconoCarbApplication.ChannelNumber, true, true);
        }

        /// <summary>
        /// the errow happens, if no temperature measurement will be possible
        /// </summary>
        /// <param name="Application"></param>
        public override void CjcFailure(EconoCarbApplication Application)
        {
            // A CJC failure makes temperature measurement impossible, so it gets exactly the
            // wire-break handling: status, red lamp and timers.
            this.WireBreakSecondaryChannel(Application);
        }

        /// <summary>
        /// call it from outside forhost measurement
        /// </summary>
        /// <param name="Application"></param>
        public override void DataAquisitionStopped(EconoCarbApplication Application)
        {
            // Unlike a wire break, no red lamp or timers are used; all lamps and the second signal
            // go off.
            Application.StopProcessingSamples();
            Application.Propagator.SendLampState(new Lamps { Blue = OnOffState.Off, Green = OnOffState.Off, Red = OnOffState.Off, Yellow = OnOffState.Off }, OnOffState.Off);
            // The flags passed here are false, while wire break and new-set activation pass true.
            Application.FireWireBreak(EconoCarbApplication.ChannelNumber, false, false);
        }

        /// <summary>
        /// a new set has received
        /// </summary>
        /// <param name="Application"></param>
        public override void NewSetIsBeingActivated(EconoCarbApplication Application)
        {
            // Same lamp reset as a stopped acquisition, but the event is fired with both flags
            // true.
            Application.StopProcessingSamples();
            Application.Propagator.SendLampState(new Lamps { Blue = OnOffState.Off, Green = OnOffState.Off, Red = OnOffState.Off, Yellow = OnOffState.Off }, OnOffState.Off);
            Application.FireWireBreak(EconoCarbApplication.ChannelNumber, true, true);
        }

        public override void AbortApplication(EconoCarbApplication Application, ErrorCode errorCode)
        {
            // An abort is handled exactly like an external acquisition stop.
            this.DataAquisitionStopped(Application);
        }

        /// <summary>
        /// Postbuffering finished
        /// </summary>
        /// <param name="app"></param>
        public override void PostbufferingFinished(EconoCarbApplication app)
        {
            
        }
    }
}
