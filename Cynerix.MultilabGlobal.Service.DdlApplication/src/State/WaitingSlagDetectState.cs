/*
 * Runs the DDL phase between measurement start and slag detection. On entry it sends a start
 * command with the place's slag and steel thresholds and activates both channel notifiers. A slag
 * detection starts the measurement and moves to WaitingSteelDetectState. Steel arriving first, a
 * wire break, stopped acquisition or a new set being activated all end in WireBreak. WireBreak
 * stops sample processing, claims the red lamp and starts two one-shot timers, while the state
 * stays unchanged. The _wirebreakFired flag links DataAquisitionStopped and the red lamp timer so
 * that path does not fire the wire break event a second time.
 */
using System;
using System.Timers;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.HeatNumber;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.DdlApplication.State
{
    public class WaitingSlagDetectState : DdlState
    {
        #region Fields
        /// <summary>
        /// Set by DataAquisitionStopped after it fires the wire break itself; the red lamp timer
        /// checks it to skip its own FireWireBreak call.
        /// </summary>
        private bool _wirebreakFired;
        #endregion
        #region Constructor
        public WaitingSlagDetectState(DdlApplication application) : base(application) { }
        #endregion
        #region State-Interface
        public override void OnEnterState()
        {
            MlgOperationArgumentStartDDL ddlStart = new MlgOperationArgumentStartDDL
            {
                Place = Application.Place,
                SlagDetectThreshold =
                    SystemConfigurator.Instance.GetParameterValue<double>(Application.Place, ParameterName.DDLSlagDetectThresholdCurrent),
                SteelDetectThreshold =
                    SystemConfigurator.Instance.GetParameterValue<double>(Application.Place, ParameterName.DDLSteelDetectThresholdCurrent)
            };
            MlgClientManager.Instance.Execute(ddlStart);
            // WireBreak removes the PLC handlers of these notifiers again.
            Application.PrimaryChannelNotifier.Activate();
            Application.SecondaryChannelNotifier.Activate();
        }

        public override DdlState SteelLevelDetected()
        {
            // Steel seen before slag means the probe is not valid, so it is handled as a wire
            // break.
            Application.IsValidProbe = false;
            return this.WireBreak();
        }
        public override DdlState SlagLevelDetected()
        {
            Application.IsValidProbe = true;
            // The heat number is set before clients are informed, so the application info sent
            // next already carries it.
            Application.MeasurementData.HeatNumber = HeatNumberServerManager.Instance[Application.Place].NextHeatNumber;
            Application.SendApplicationInfoToClients();
            Application.Propagator.SendLampState(new Lamps() {Green = OnOffState.On, Red = OnOffState.On, Yellow = OnOffState.Off}, OnOffState.On, AutomationDataMode.All);
            Application.SlagDelayDetector.Activate();
            Application.SteelSlagTravelTimeoutTimer.Activate();
            Application.Indexer.Activate();
            Application.Recorder.StartRecording(Application.CurrentSample);
            Application.Propagator.SendStatus(MeasurementState.StartMeasuring, DateTime.Now);
            Application.MeasurementData.SetMeasurementTimeToCurrent();
            // Checkmate measurements do not update the place's last measured heat number.
            if (!Application.MeasurementData.IsCheckmateMeasurement)
            {
                HeatNumberServerManager.Instance.UpdateLastMeasuredHeatNumber(Application.Place, Application.MeasurementData.HeatNumber);
            }
            Application.Propagator.SendPreBuffer(Application.MeasurementData.Channels);
            return new WaitingSteelDetectState(Application);
        }
        public override DdlState WireBreak()
        {
            Application.IsValidProbe = false;
            Application.StopProcessingSamples();
            Application.Propagator.SendStatus(MeasurementState.NoMeasurement, DateTime.Now);
            RedLampControlManager.SetMaster(Application.Place, Application.UniqueApplicationGuid);
            Application.Propagator.SendLampState(new Lamps() {Green = OnOffState.On, Red = OnOffState.Off, Yellow = OnOffState.On}, OnOffState.Off);
            // The parameter is in seconds and Timer takes milliseconds, so 5 becomes 5000.
            // AutoReset false makes the timer fire once, and the handler disposes it.
            Timer redLampTimer = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.DurationOfRedLampInSeconds) * 1000);
            redLampTimer.AutoReset = false;
            redLampTimer.Elapsed += (sender, args) =>
            {
                redLampTimer.Stop();
                RedLampControlManager.GetMaster(Application.Place);
                // The lamp state is sent only if this application is still red lamp master for the
                // place, as set by SetMaster above. The DDL is disabled either way.
                if(RedLampControlManager.GetMaster(Application.Place).Equals(Application.UniqueApplicationGuid))
                {
                    Application.Propagator.SendLampState(new Lamps() {Green = OnOffState.Blinking, Red = OnOffState.On, Yellow = OnOffState.On}, OnOffState.Blinking);
                }
                MlgOperationArgumentDisableDDL disableDdlParams = new MlgOperationArgumentDisableDDL() {Place = Application.Place};
                MlgClientManager.Instance.Execute(disableDdlParams);
                if(!_wirebreakFired)
                {
                    // Skipped when DataAquisitionStopped has already fired the wire break.
                    Application.FireWireBreak(0, true, true);
                }
                redLampTimer.Dispose();
            };
            redLampTimer.Start();
            // Runs alongside the red lamp timer. Its lamp state is also sent only while this
            // application is master.
            Timer hornTimer = new Timer(SystemConfigurator.Instance.GetParameterValue<int>(Application.Place, ParameterName.HornTime) * 1000);
            hornTimer.AutoReset = false;
            hornTimer.Elapsed += (sender, args) =>
            {
                hornTimer.Stop();
                RedLampControlManager.GetMaster(Application.Place);
                if(RedLampControlManager.GetMaster(Application.Place).Equals(Application.UniqueApplicationGuid))
                {
                    Application.Propagator.SendLampState(new Lamps() {Green = OnOffState.Blinking, Red = OnOffState.Blinking, Yellow = OnOffState.Blinking}, OnOffState.On);
                }
                hornTimer.Dispose();
            };
            hornTimer.Start();
            MlgClientManager.Instance.Execute(new MlgOperationArgumentStopSearchingBathLevel{Place = Application.Place});
            
            //unregister plc callbacks, so that they are not executed twice by future state
            Application.PrimaryChannelNotifier.RemovePlcHandler();
            Application.SecondaryChannelNotifier.RemovePlcHandler();
            // Returning this leaves the state machine in this state.
            return this;
        }

        public override DdlState DataAquisitionStopped()
        {
            MlgLogger.Instance.WriteLogEntryAssync($"Place {Application.Place} DataAquisitionStopped in {ToString()}", 
                CategorySource.Measurement, System.Diagnostics.TraceEventType.Information, PriorityFilter.TraceColOpt);
            // Fires the wire break at once, with a different last argument from the timer path.
            // The flag is set before WireBreak starts the timer, so the timer's call is skipped.
            Application.FireWireBreak(0, true, false);
            _wirebreakFired = true;
            return this.WireBreak();
        }

        public override DdlState NewSetIsBeingActivated()
        {
            // A new set being activated is handled exactly like stopped acquisition.
            return DataAquisitionStopped();
        }
        #endregion
    }
}
