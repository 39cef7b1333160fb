/*
 * Handles the end of a measurement while the probe is still in place. Only PostbufferingFinished
 * does work: it fills in probe type and place, optionally persists the data, reports
 * MeasurementSaved, resets the ADC and signals completion. Timers, faults, aborts, acquisition
 * stops and new-set activation are all ignored here rather than rejected.
 */
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public class WaitForProbeRemovalState : TapTipState
    {
        public override void PostbufferingFinished(Application.TapTipApplication Application)
        {
            // Probe and place are copied into the data before it is persisted, so the stored
            // record includes them.
            Application.MeasurementData.ProbeType = Application.Probe;
            Application.MeasurementData.MeasurementPlace = Application.Place;

            if (Application.StoreMeasurement)
            {
                Application.PersistMeasurement();
            }

            // MeasurementSaved is sent even when StoreMeasurement is false, and it carries the
            // measurement's timestamp rather than the current time.
            Application.Propagator.SendStatus(MeasurementState.MeasurementSaved, Application.MeasurementData.Timestamp, ErrorCode.NO_ERROR);
            Application.ResetAdc();
            Application.FireApplicationDone();
            Application.StopProcessingSamples();

        }

        /// <summary>
        /// These empty overrides replace the base-class throws, so events arriving after the
        /// measurement leave this state unchanged.
        /// </summary>
        public override void FixedDipTimerExpired(Application.TapTipApplication Application) {}

        public override void MaximumMeasurementTimerExpired(Application.TapTipApplication Application) {}

        public override void WireBreak(Application.TapTipApplication Application, int channelNumber){}

        public override void CjcFailure(Application.TapTipApplication Application, int channelNumber) {}

        public override void AbortApplication(Application.TapTipApplication Application, ErrorCode errorCode){}

        public override void DataAquisitionStopped(Application.TapTipApplication app) {}

        public override void NewSetIsBeingActivated(Application.TapTipApplication app) {}
    }
}
