/*
 * Waits after slag detection for steel to be found. Steel detection, lance position timeout,
 * slag-to-steel travel timeout and wire break each lead to WaitingProbeRemovalState. Each path
 * deactivates the lance position timer. Only the travel timeout path also deactivates the travel
 * timeout timer, and only steel detection activates the steel delay detector.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.DdlApplication.State
{
    public class WaitingSteelDetectState : DdlState
    {
        #region Constructor
        public WaitingSteelDetectState(DdlApplication application) : base(application) { }
        #endregion

        #region State-Interface
        /// <summary>
        /// Nothing to do on entry; WaitingSlagDetectState activated the detectors and timers before
        /// switching here.
        /// </summary>
        public override void OnEnterState()
        {
        }

        public override DdlState SlagSteelTravelTimeout()
        {
            Application.SteelSlagTravelTimeoutTimer.Deactivate();
            Application.WaitForSteelLancePositionTimer.Deactivate();
            
            return new WaitingProbeRemovalState(Application);
        }

        public override DdlState SteelLevelDetected()
        {
            Application.Propagator.SendLampState(new Lamps() {Green = OnOffState.On, Red = OnOffState.Blinking, Yellow = OnOffState.On}, 
                OnOffState.On, AutomationDataMode.None.SetDio(true));
            Application.SteelDelayDetector.Activate();
            Application.WaitForSteelLancePositionTimer.Deactivate();
            return new WaitingProbeRemovalState(Application);
        }

        public override DdlState DetectLancePositionTimeout()
        {
            Application.WaitForSteelLancePositionTimer.Deactivate();
            return new WaitingProbeRemovalState(Application);
        }

        public override DdlState WireBreak()
        {
            // Records WIRE_BREAK for the measurement and for channel 0, then reports it. No lamp
            // or timer handling is done here.
            Application.MeasurementData.MeasurementErrorCode = ErrorCode.WIRE_BREAK;
            Application.MeasurementData.SetChannelError(0, ErrorCode.WIRE_BREAK);
            Application.Propagator.SendApplicationError(ErrorCode.WIRE_BREAK);
            Application.WaitForSteelLancePositionTimer.Deactivate();
            return new WaitingProbeRemovalState(Application);
        }
        #endregion
    }
}
