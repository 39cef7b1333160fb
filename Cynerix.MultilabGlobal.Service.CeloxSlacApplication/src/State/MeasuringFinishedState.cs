using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Components;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State
{
    /// <summary>
    /// States that the measuring is finished.
    /// </summary>
    public class MeasuringFinishedState : MeasuringSubState
    {
        #region Constructor

        public MeasuringFinishedState(SlacAnalyzer analyzer)
            : base(analyzer)
        { }

        #endregion

        #region Behavior

        /// <summary>
        /// Only components that are not already INACTIVE are deactivated. This keeps Deactivate
        /// from being called on a monitor that a previous state never activated.
        /// </summary>
        protected override void OnEnterState()
        {
            // disable all analysers
            if (Analyzer.NoiseMonitor.State != General.State.ComponentState.Inactive)
            {
                Analyzer.NoiseMonitor.Deactivate();
            }

            if (Analyzer.MinShapeMonitor.State != General.State.ComponentState.Inactive)
            {
                Analyzer.MinShapeMonitor.Deactivate();
            }

            if (Analyzer.SlopeObserver.State != General.State.ComponentState.Inactive)
            {
                Analyzer.SlopeObserver.Deactivate();
            }

            if (Analyzer.MaxShapeMonitor.State != General.State.ComponentState.Inactive)
            {
                Analyzer.MaxShapeMonitor.Deactivate();
            }

            // announce that measurement is finnished
            Analyzer.MeasurementIsDone();
        }

        #region Samples Are Buffered

        /// <summary>
        /// Is  called when sufficient samples are buffered by the observer.
        /// </summary>
        public override MeasuringSubState SufficientSamplesBuffered()
        {
            return this;  // we stay in this state !!
        }

        #endregion

        #region Measurement Interrupted

        /// <summary>
        /// If currently a measurement should not be continued then call this method.
        /// Do not use the standard post processing and the measuring finished state will be shown to the user.
        /// </summary>
        public override MeasuringSubState MeasurementInterrupted()
        {
            // The finished state absorbs late events and stays put. This keeps a monitor firing
            // just before deactivation from creating a second finished state and calling
            // MeasurementIsDone again.
            return this;  // we stay in this state !!
        }

        #endregion

        #region Max Noise

        /// <summary>
        /// Is called when max noise level is exceeded.
        /// </summary>
        public override MeasuringSubState MaxNoiseExceeded()
        {
            return this;  // we stay in this state !!
        }

        #endregion

        #region Min Shape Violated

        /// <summary>
        /// Is called when the min shape is violated.
        /// </summary>
        public override MeasuringSubState MinShapeViolated()
        {
            return this;  // we stay in this state !!
        }

        #endregion 

        #region Slope Detected

        /// <summary>
        /// Is called when a slope is detected.
        /// </summary>
        public override MeasuringSubState SlopeDetected()
        {
            return this;  // we stay in this state !!
        }

        #endregion

        #region Max Shape Violated

        /// <summary>
        /// Is called when the max shape is violated.
        /// </summary>
        public override MeasuringSubState MaxShapeViolated()
        {
            return this;  // we stay in this state !!
        }

        #endregion

        #endregion
    }
}
