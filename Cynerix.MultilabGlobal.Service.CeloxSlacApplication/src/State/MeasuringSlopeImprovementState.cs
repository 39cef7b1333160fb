using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Components;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State
{
    /// <summary>
    /// State indicates that the max noise and max shape monitors are active.
    /// </summary>
    public class MeasuringSlopeImprovementState : MeasuringSubState
    {
        #region Constructor

        public MeasuringSlopeImprovementState(SlacAnalyzer analyzer)
            : base(analyzer)
        { }

        #endregion
        
        #region Behavior

        /// <summary>
        /// The slope observer is not switched off here; it stays active from the slope state. That
        /// is why repeated SlopeDetected events must be accepted.
        /// </summary>
        protected override void OnEnterState()
        {
            // activate all analysers
            Analyzer.NoiseMonitor.Activate();
            Analyzer.MaxShapeMonitor.Activate();
        }

        #region Samples Are Buffered

        /// <summary>
        /// Stay in the current state.
        /// </summary>
        public override MeasuringSubState SufficientSamplesBuffered()
        {
            // Buffered-samples events can still arrive in this state and are ignored.
            return this;
        }

        #endregion

        #region Max Noise

        /// <summary>
        /// Order new state.
        /// </summary>
        public override MeasuringSubState MaxNoiseExceeded()
        {
            return new MeasuringFinishedState(Analyzer);
        }

        #endregion

        #region Slope

        /// <summary>
        /// Stay in the current state.
        /// </summary>
        public override MeasuringSubState SlopeDetected()
        {
            // Further slopes after the first only keep the state; they do not restart the noise
            // and max-shape monitors.
            return this;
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

        #region Min Shape Violated

        /// <summary>
        /// Order measuring finished state.
        /// </summary>
        public override MeasuringSubState MinShapeViolated()
        {
            return new MeasuringFinishedState(Analyzer);
        }

        #endregion 

        #region Max Shape

        /// <summary>
        /// Order measuring finished state.
        /// </summary>
        public override MeasuringSubState MaxShapeViolated()
        {
            return new MeasuringFinishedState(Analyzer);
        }

        #endregion

        #endregion
    }
}
