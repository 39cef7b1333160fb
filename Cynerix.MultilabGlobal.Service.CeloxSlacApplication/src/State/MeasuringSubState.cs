using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Components;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State
{
    /// <summary>
    /// Base of the sub-states that run inside one measurement. Each event method returns the state
    /// to continue in: either this instance or a new one. Events a state does not override throw.
    /// </summary>
    public abstract class MeasuringSubState : ApplicationStateBase
    {
        #region Fields

        private readonly SlacAnalyzer _analyzer;

        #endregion

        #region Properties

        /// <summary>
        /// Returns instance of analyzer.
        /// </summary>
        public SlacAnalyzer Analyzer
        {
            get { return _analyzer; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// OnEnterState runs here, before a derived constructor body. Creating a sub-state
        /// therefore switches monitors on or off at once, and an override must not rely on fields
        /// set in a derived constructor.
        /// </summary>
        protected MeasuringSubState(SlacAnalyzer analyzer)
        {
            _analyzer = analyzer;

            OnEnterState();
        }

        #endregion

        #region Behavior

        /// <summary>
        /// This method is called on entry into the state.
        /// </summary>
        protected abstract void OnEnterState();

        /// <summary>
        /// Is called when sufficient samples are buffered by the observer.
        /// </summary>
        /// <returns></returns>
        public virtual MeasuringSubState SufficientSamplesBuffered()
        {
            // Every event throws by default, so a sub-state must override each event it can
            // receive, or the caller gets NotValidStateException.
            throw new NotValidStateException("Current action is not valid inside this state.");
        }

        /// <summary>
        /// Is called when a slope is detected.
        /// </summary>
        /// <returns></returns>
        public virtual MeasuringSubState SlopeDetected()
        {
            throw new NotValidStateException("Current action is not valid inside this state.");
        }

        /// <summary>
        /// Is called when the min shape is violated.
        /// </summary>
        /// <returns></returns>
        public virtual MeasuringSubState MinShapeViolated()
        {
            throw new NotValidStateException("Current action is not valid inside this state.");
        }

        /// <summary>
        /// Is called when the max shape is violated.
        /// </summary>
        /// <returns></returns>
        public virtual MeasuringSubState MaxShapeViolated()
        {
            throw new NotValidStateException("Current action is not valid inside this state.");
        }

        /// <summary>
        /// Is called when max noise level is exceeded.
        /// </summary>
        /// <returns></returns>
        public virtual MeasuringSubState MaxNoiseExceeded()
        {
            throw new NotValidStateException("Current action is not valid inside this state.");
        }

        /// <summary>
        /// If currently a measurement should not be continued then call this method.
        /// Do not use the standard post processing and the measuring finished state will be shown to the user.
        /// </summary>
        public virtual MeasuringSubState MeasurementInterrupted()
        {
            throw new NotValidStateException("Current action is not valid inside this state.");
        }

        #endregion
    }
}
