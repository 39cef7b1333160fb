namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    using EconoCarbApplication.Application;

    using General.Exception.ErrorHandling;

    /// <summary>
    /// Wating to remove the probe state
    /// </summary>
    public class WaitingProbeRemovalState : EconoCarbState
    {
        /// <summary>
        /// Postbuffering finished
        /// </summary>
        /// <param name="Application"></param>
        public override void PostbufferingFinished(EconoCarbApplication Application)
        {
            // The probe type and place are filled in before persisting, so the stored record
            // carries them.
            Application.MeasurementData.ProbeType = Application.Probe;
            Application.MeasurementData.MeasurementPlace = Application.Place;
            if (Application.StoreMeasurement)
            {
                // When StoreMeasurement is false, the measurement is not saved, but the status and
                // completion steps below still run.
                Application.PersistMeasurement();
            }

            // The status carries the measurement's own timestamp rather than the current time.
            Application.Propagator.SendStatus(General.Enums.MeasurementState.WaitingProbeRemoval, Application.MeasurementData.Timestamp);
            Application.ResetAdc();

            // Completion is reported before sample processing stops.
            Application.FireApplicationDone();
            Application.StopProcessingSamples();
        }

        /// <summary>
        /// NA
        /// </summary>
        /// <param name="Application"></param>
        public override void FixedDipTimerExpired(EconoCarbApplication Application)
        {
            //No functionality. exists because it is required, but not needed
        }

        /// <summary>
        /// NA
        /// </summary>
        /// <param name="Application"></param>
        public override void MaximumMeasurementTimerExpired(EconoCarbApplication Application)
        {
            //No functionality. exists because it is required, but not needed
        }

        /// <summary>
        /// NA
        /// </summary>
        /// <param name="Application"></param>
        public override void WireBreakSecondaryChannel(EconoCarbApplication Application)
        {
            //No functionality. exists because it is required, but not needed
        }

        /// <summary>
        /// NA
        /// </summary>
        /// <param name="Application"></param>
        public override void CjcFailure(EconoCarbApplication Application)
        {
            //No functionality. exists because it is required, but not needed
        }

        /// <summary>
        /// NA
        /// </summary>
        /// <param name="Application"></param>
        public override void AbortApplication(EconoCarbApplication Application, ErrorCode errorCode)
        {
            //No functionality. exists because it is required, but not needed
        }

        /// <summary>
        /// NA
        /// </summary>
        /// <param name="app"></param>
        public override void DataAquisitionStopped(EconoCarbApplication app)
        {
            //No functionality. exists because it is required, but not needed
        }

        /// <summary>
        /// NA
        /// </summary>
        /// <param name="app"></param>
        public override void NewSetIsBeingActivated(EconoCarbApplication app)
        {
            //No functionality. exists because it is required, but not needed
        }
    }
}
