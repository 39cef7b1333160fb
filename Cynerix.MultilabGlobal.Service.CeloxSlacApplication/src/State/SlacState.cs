using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State
{
    /// <summary>
    /// Base class of all states of the celox slac application.
    /// Every action is invalid unless a derived state handles it.
    /// </summary>
    public abstract class SlacState : ApplicationStateBase
    {
        #region Fields

        private readonly SlacApplication _application;

        #endregion

        #region Properties

        /// <summary>
        /// Returns instance of the application.
        /// </summary>
        public SlacApplication Application
        {
            get { return _application; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the application first, because OnEnterState uses it. Constructing any state
        /// therefore immediately runs its entry actions.
        /// </summary>
        protected SlacState(SlacApplication application)
        {
            _application = application;

            // This runs before any derived constructor body, so an override must not depend on
            // fields initialised there.
            OnEnterState();
        }

        #endregion

        #region Behavior

        /// <summary>
        /// This method is called on entry into the state.
        /// </summary>
        protected abstract void OnEnterState();

        /// <summary>
        /// Is called when the start of the measurement is detected.
        /// </summary>
        public virtual SlacState StartDetected()
        {
            // Every default handler throws, and the message includes the current state's ToString,
            // so an unexpected event names both the action and the state that rejected it.
            throw new NotValidStateException(string.Format("StartDetected is not valid inside this state = {0}", ToString()));
        }

        /// <summary>
        /// Is called when the start delay has expired.
        /// </summary>
        public virtual SlacState StartDelayExpired()
        {
            throw new NotValidStateException(string.Format("StartDelayExpired is not valid inside this state = {0}", ToString()));
        }

        /// <summary>
        /// Is called when the maximum measurement timer has expired.
        /// </summary>
        public virtual SlacState MaximumMeasurementTimerExpired()
        {
            throw new NotValidStateException(string.Format("MaximumMeasurementTimerExpired is not valid inside this state = {0}", ToString()));
        }

        /// <summary>
        /// Is called when an evaluation was found.
        /// </summary>
        public virtual SlacState EvaluationFound()
        {
            throw new NotValidStateException(string.Format("EvaluationFound is not valid inside this state = {0}", ToString()));
        }

        /// <summary>
        /// Is called when the evaluation detection was aborted.
        /// </summary>
        public virtual SlacState EvaluationDetectionAborted()
        {
            throw new NotValidStateException(string.Format("EvaluationDetectionAborted is not valid inside this state = {0}", ToString()));
        }

        /// <summary>
        /// Is called when a wire break has occured.
        /// </summary>
        public virtual SlacState WireBreak()
        {
            throw new NotValidStateException(string.Format("WireBreak is not valid inside this state = {0}", ToString()));
        }

        /// <summary>
        /// Is called when the data aquisition has stopped.
        /// </summary>
        public virtual SlacState DataAquisitionStopped()
        {
            throw new NotValidStateException(string.Format("DataAquisitionStopped is not valid inside this state = {0}", ToString()));
        }

        /// <summary>
        /// Is called when a new set is being activated.
        /// </summary>
        public virtual SlacState NewSetIsBeingActivate()
        {
            throw new NotValidStateException(string.Format("NewSetIsBeingActivate is not valid inside this state = {0}", ToString()));
        }

        /// <summary>
        /// Is called when the application is aborted.
        /// </summary>
        public virtual SlacState AbortApplication(ErrorCode errorCode)
        {
            // No state is left to ignore an abort silently; each state that can be aborted must
            // override this method.
            throw new NotValidStateException(string.Format("AbortApplication is not valid inside this state = {0}", ToString()));
        }

        /// <summary>
        /// Is called when the post buffering has finished.
        /// </summary>
        public virtual SlacState PostbufferingFinished()
        {
            throw new NotValidStateException(string.Format("PostbufferingFinished is not valid inside this state = {0}", ToString()));
        }

        #endregion
    }
}
