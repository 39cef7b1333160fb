/*
 * Defines the base class for TapTip states, with one virtual handler per application event. By
 * default most handlers throw NotValidStateException with the event name and the state's class
 * name. OnEnter, OnExit, StartDetectedExternalPulse, BothEvaluationsFound and MeasurementIsDone
 * instead do nothing by default. Each concrete state overrides only the events it accepts. The
 * ApplicationBase overloads of OnEnter and OnExit accept only a TapTipApplication and pass it to
 * the typed overloads.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.State
{
    public abstract class TapTipState : ApplicationStateBase
    {
        public virtual void OnEnter(Application.TapTipApplication app) {}

        public virtual void OnExit(Application.TapTipApplication app) {}

        public virtual void StartDetectedPrimaryChannel(Application.TapTipApplication app)
        {
            // ToString gives the concrete class name, so the exception names both the event and
            // the state that rejected it.
            throw new NotValidStateException("StartDetectedPrimaryChannel", ToString());
        }

        /// <summary>
        /// An external pulse is ignored unless a state overrides this; ReadyToMeasureState reacts
        /// to it only in QuikTapTC mode.
        /// </summary>
        public virtual void StartDetectedExternalPulse(Application.TapTipApplication application) {}

        public virtual void FixedDipTimerExpired(Application.TapTipApplication app)
        {
            throw new NotValidStateException("FixedDipTimerExpired", ToString());
        }

        public virtual void MaximumMeasurementTimerExpired(Application.TapTipApplication app)
        {
            throw new NotValidStateException("MaximumMeasurementTimerExpired", ToString());
        }

        public virtual void WireBreak(Application.TapTipApplication app, int channelNumber)
        {
            throw new NotValidStateException("WireBreak", ToString());
        }

        public virtual void CjcFailure(Application.TapTipApplication app, int channelNumber)
        {
            throw new NotValidStateException("CjcFailure", ToString());
        }

        public virtual void DataAquisitionStopped(Application.TapTipApplication app)
        {
            throw new NotValidStateException("DataAquisitionStopped", ToString());
        }

        public virtual void NewSetIsBeingActivated(Application.TapTipApplication app)
        {
            throw new NotValidStateException("NewSetIsBeingActivated", ToString());
        }

        public virtual void PostbufferingFinished(Application.TapTipApplication app)
        {
            throw new NotValidStateException("PostbufferingFinished", ToString());
        }

        public virtual void AbortApplication(Application.TapTipApplication app, ErrorCode errorCode)
        {
            throw new NotValidStateException("AbortApplication", ToString());
        }

        public virtual void BothEvaluationsFound(Application.TapTipApplication application) {}

        public virtual void MeasurementIsDone(Application.TapTipApplication app) {}

        #region ApplicationStateBase

        /// <summary>
        /// The as cast yields null for a null app and for any other application type, so both cases
        /// throw NotSupportedException.
        /// </summary>
        public void OnEnter(Service.General.Application.ApplicationBase app)
        {
            var tapTipApp = app as Application.TapTipApplication;
            if (tapTipApp == null)
            {
                throw new NotSupportedException(typeof (Application.TapTipApplication).Name + " is the only allowed application for state " + ToString());
            }

            OnEnter(tapTipApp);
        }

        /// <summary>
        /// Same type check as OnEnter before passing the app to the typed OnExit.
        /// </summary>
        public void OnExit(Service.General.Application.ApplicationBase app)
        {
            var tapTipApp = app as Application.TapTipApplication;
            if (tapTipApp == null)
            {
                throw new NotSupportedException(typeof (Application.TapTipApplication).Name + " is the only allowed application for state " + ToString());
            }

            OnExit(tapTipApp);
        }

        /// <summary>
        /// Returns the runtime type name, for example "ReadyToMeasureState", which is used in
        /// exception and log messages.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }

        #endregion
    }
}
