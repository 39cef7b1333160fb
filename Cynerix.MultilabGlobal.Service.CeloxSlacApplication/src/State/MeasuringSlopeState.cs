namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State
{
    /// <summary>
    /// State indicates that we wait for a slope.
    /// </summary>
    public class MeasuringSlopeState : MeasuringSubState
    {
        #region Constructor

        public MeasuringSlopeState(CeloxSlacApplication.Components.SlacAnalyzer analyzer) : base(analyzer) { }

        #endregion

        #region Behavior 

        /// <summary>
        /// Activate the slope observer.
        /// </summary>
        protected override void OnEnterState()
        {
            // Only the slope observer starts on entry. The min-shape monitor waits for
            // SufficientSamplesBuffered so that it cannot end the measurement before enough
            // samples exist.
            Analyzer.SlopeObserver.Activate();
        }

        #region Samples Are Buffered

        /// <summary>
        /// Order new state.
        /// </summary>
        public override MeasuringSubState SufficientSamplesBuffered()
        {
            // now activate the lower bound monitor
            // note that there was a problem that in the short time between the main monitors were activated
            // and the sufficient samples buffered event was fired the monitor produced unwanted interrupt of the measurement
            Analyzer.MinShapeMonitor.Activate();

            // If this event comes again, the min-shape monitor is activated again while the state
            // stays the same.
            return this;
        }

        #endregion

        #region Slope Detected

        /// <summary>
        /// Order measuring slope corrected.
        /// </summary>
        public override MeasuringSubState SlopeDetected()
        {
            // The new state's constructor activates the noise and max-shape monitors at once.
            return new MeasuringSlopeImprovementState(Analyzer);
        }

        #endregion

        #region Min Shape Violated

        /// <summary>
        /// Order measuring finished state.
        /// </summary>
        public override MeasuringSubState MinShapeViolated()
        {
            return new MeasuringFinishedState(Analyzer);
        }

        #endregion

        #region Measurement Interrupted

        /// <summary>
        /// Interrupt the measurement, send measuremnt finished.
        /// </summary>
        public override MeasuringSubState MeasurementInterrupted()
        {
            return new MeasuringFinishedState(Analyzer);
        }

        #endregion

        #endregion
    }
}
