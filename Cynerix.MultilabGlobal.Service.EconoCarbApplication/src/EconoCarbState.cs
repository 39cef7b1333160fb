using Cynerix.MultilabGlobal.Service.General.Exception;

namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.State
{
    using System;

    using EconoCarbApplication.Application;

    using General.Application;
    using General.Component;
    using General.Exception.ErrorHandling;
    using General.State;

    /// <summary>
    /// the base class for the econocarb states
    /// </summary>
    public abstract class EconoCarbState : ApplicationStateBase
    {
        #region Base methods
        /// <summary>
        /// on the enty of the state
        /// </summary>
        /// <param name="app"></param>
        public virtual void OnEnter(EconoCarbApplication app)
        {
        }

        /// <summary>
        /// on leave state
        /// </summary>
        /// <param name="app"></param>
        public virtual void OnExit(EconoCarbApplication app)
        {
        }
        #endregion

        #region Analysis methods
        /// <summary>
        /// this event happens when the analysis component
        /// found a valid secondary channel start detection event
        /// </summary>
        /// <param name="app"></param>
        public virtual void StartDetectedSecondaryChannel(EconoCarbApplication app)
        {
            // Every event handler in this class throws by default, so a state must override each
            // event it accepts. Any other event then fails loudly with the event and state names.
            throw new NotValidStateException("StartDetectedSecondaryChannel", this.ToString());
        }

        /// <summary>
        /// this event happens when the maximum measurement timer expired
        /// </summary>
        /// <param name="app"></param>
        public virtual void MaximumMeasurementTimerExpired(EconoCarbApplication app)
        {
            throw new NotValidStateException("MaximumMeasurementTimerExpired", this.ToString());
        }

        /// <summary>
        /// This is raised when the fixed dip timer expires; states that do not expect it reject it
        /// like every other default handler.
        /// </summary>
        public virtual void FixedDipTimerExpired(EconoCarbApplication app)
        {
            throw new NotValidStateException("FixedDipTimerExpired", this.ToString());
        }

        /// <summary>
        /// this event happens when the analysis component
        /// found a valid evaluation event in the secondary channel signal
        /// </summary>
        /// <param name="app"></param>
        public virtual void EvaluationFoundSecondaryChannel(EconoCarbApplication app)
        {
            throw new NotValidStateException("EvaluationFoundSecondaryChannel", this.ToString());
        }

        /// <summary>
        /// this event happens when the analysis component
        /// detected a break in the secondary channel wire
        /// </summary>
        /// <param name="app"></param>
        public virtual void WireBreakSecondaryChannel(EconoCarbApplication app)
        {
            throw new NotValidStateException("WireBreakSecondaryChannel", this.ToString());
        }

        /// <summary>
        /// this event happens when the analysis component
        /// encountered a fault during temperature measurement
        /// </summary>
        /// <param name="app"></param>
        public virtual void CjcFailure(EconoCarbApplication app)
        {
            throw new NotValidStateException("CjcFailure", this.ToString());
        }

        /// <summary>
        /// this event happens when the analysis component
        /// receives stop trigger signal (external independent) and
        /// stopped the data acquisition
        /// </summary>
        /// <param name="app"></param>
        public virtual void DataAquisitionStopped(EconoCarbApplication app)
        {
            throw new NotValidStateException("DataAquisitionStopped", this.ToString());
        }
        #endregion

        #region Commands

        /// <summary>
        /// This is raised when a new set is activated; states must override it to allow that while
        /// they are active.
        /// </summary>
        public virtual void NewSetIsBeingActivated(EconoCarbApplication app)
        {
            throw new NotValidStateException("NewSetIsBeingActivated", this.ToString());
        }

        /// <summary>
        /// Abort the application
        /// </summary>
        /// <param name="app"></param>
        /// <param name="errorCode"></param>
        public virtual void AbortApplication(EconoCarbApplication app, ErrorCode errorCode)
        {
            throw new NotValidStateException("AbortApplication", this.ToString());
        }

        /// <summary>
        /// Postbuffering finished
        /// </summary>
        /// <param name="app"></param>
        public virtual void PostbufferingFinished(EconoCarbApplication app)
        {
            throw new NotValidStateException("PostbufferingFinished", this.ToString());
        }
        #endregion

        #region Base implementation

        /// <summary>
        /// on enter state
        /// </summary>
        /// <param name="app"></param>
        public void OnEnter(ApplicationBase app)
        {
            // This is the non-generic entry used by the shared state machine. It checks the type
            // and then forwards to the typed overload.
            var myapp = app as EconoCarbApplication;
            if (null == myapp)
            {
                // Any application other than EconoCarbApplication, or null, is rejected, because
                // the typed handlers rely on its members.
                throw new NotSupportedException(typeof(EconoCarbApplication).Name + " is the only allowed application for state " + this.ToString());
            }

            this.OnEnter(myapp);
        }

        /// <summary>
        /// on exit state
        /// </summary>
        /// <param name="app"></param>
        public void OnExit(ApplicationBase app)
        {
            var myapp = app as EconoCarbApplication;
            if (null == myapp)
            {
                throw new NotSupportedException(typeof(EconoCarbApplication).Name + " is the only allowed application for state " + this.ToString());
            }

            // A null or foreign application was already rejected above, so the typed OnExit always
            // receives an EconoCarbApplication.
            this.OnExit(myapp);
        }

        /// <summary>
        /// get this state as text
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The class name is used both in state exceptions and in the NotSupportedException
            // message.
            return this.GetType().Name;
        }

        #endregion
    }
}
