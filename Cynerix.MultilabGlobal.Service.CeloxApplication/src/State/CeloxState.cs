using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.Components;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using System;
using System.Diagnostics;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.State {
    /// <summary>
    /// represents the base class of a state of the <c>CeloxApplication</c>
    /// </summary>
    /// <remarks>the classes <c>OneChannelState</c> and <c>MeasuringOneChannelState</c> have been splitted
    /// into two states in order to correctly grey out the start button and set up a consistant rt display axes range</remarks>
    [CLSCompliant(false)]
    public abstract class CeloxState : ApplicationStateBase {
        #region members
        /// <summary>
        /// the celox application that owns this state
        /// </summary>
        private Application.CeloxApplication _application;
        #endregion

        #region abstract methods
        /// <summary>
        /// defines the action taken when the state is entered
        /// </summary>
        public abstract void OnEnterState();
        #endregion

        #region properties
        /// <summary>
        /// gets the owning rt temp application object.
        /// only derived state can access the application and change it's properties.
        /// </summary>
        /// <value><c>CeloxApplication</c>-object that owns me. </value>
        public Application.CeloxApplication Application {
            get { return this._application; }
        }
        #endregion

        #region routines for state jumps
        /// <summary>
        /// initiates a state jump after a primary channel start at the current item position of the cartridge after the
        /// system wait delay time has expired.
        /// this method does not check whether the rt-temp is present at the current item position
        /// </summary>
        /// <returns>default implementation always throws an exception
        /// pure virtual methods makes unity roll back the csi !!!
        /// no return and no oncoming state!!!</returns>
        public virtual CeloxState StartDetectedPrimaryChannel() {
            // Unhandled events throw NotValidStateException rather than returning a state. A
            // derived state has to override any event it is meant to accept.
            throw new NotValidStateException(string.Format("StartDetectedPrimaryChannel is not valid inside this state = {0}", this.ToString()));
        }

        /// <summary>
        /// initiates a state jump after an external pulse has been detected even if no valid start condition is found
        /// </summary>
        /// <returns>default implementation stays in the current state</returns>
        public virtual CeloxState StartDetectedExternalPulse() {
            // An external pulse is the one default that is ignored: the state machine stays in the
            // current state instead of throwing.
            return this;
        }

        /// <summary>
        /// not valid in this state
        /// </summary>
        /// <returns>throws exception</returns>
        public virtual CeloxState StartDetectedSecondaryChannel() {
            throw new NotValidStateException(string.Format("StartDetectedSecondaryChannel is not valid inside this state = {0}", this.ToString()));
        }
        /// <summary>
        /// not valid in this state
        /// </summary>
        /// <returns>throws exception</returns>
        public virtual CeloxState SecondaryChannelTimerExpired() {
            throw new NotValidStateException(string.Format("SecondaryChannelTimerExpired is not valid inside this state = {0}", this.ToString()));
        }
        /// <summary>
        /// gets called if the maximum measurement time has passed!!
        /// </summary>
        /// <returns>throws exception</returns>
        public virtual CeloxState MaximumMeasurementTimerExpired() {
            throw new NotValidStateException(string.Format("MaximumMeasurementTimerExpired is not valid inside this state = {0}", this.ToString()));
        }

        /// <summary>
        /// gets called when the state machine has found a valid temperature plateau on current item position
        /// </summary>
        /// <returns>throws exception</returns>
        public virtual CeloxState EvaluationFound(int channelNumber) {
            throw new NotValidStateException(string.Format("Current action is not valid inside this state = {0}", this.ToString()));
        }

        /// <summary>
        /// gets called when the wirebreak detecion on channel 0 found a wirebreak error
        /// </summary>
        public virtual CeloxState WireBreakChannel0() {
            throw new NotValidStateException(string.Format("WireBreakChannel0 is not valid inside this state = {0}", this.ToString()));
        }



        /// <summary>
        /// gets called when the state machine has stopped serial and parallel data aquistion like the cjc- and baselinedetector or the wirebreak detection
        /// </summary>
        /// <returns>throws exception</returns>
        public virtual CeloxState DataAquisitionStopped() {
            throw new NotValidStateException(string.Format("DataAquisitionStopped is not valid inside this state = {0}", this.ToString()));
        }

        /// <summary>
        /// gets called when the state machine will be activated with a new set
        /// </summary>
        /// <returns>throws exception</returns>
        public virtual CeloxState NewSetIsBeingActivated() {
            throw new NotValidStateException(string.Format("NewSetIsBeingActivated is not valid inside this state = {0}", this.ToString()));
        }
        /// <summary>
        /// gets called when the device encounters an unrecoverable error
        /// </summary>
        /// <param name="errorCode">error code with error to transfer to clients</param>
        /// <returns>throws exception</returns>
        public virtual CeloxState AbortApplication(ErrorCode errorCode) {
            throw new NotValidStateException(string.Format("AbortApplication is not valid inside this state = {0}", this.ToString()));
        }
        /// <summary>
        /// event handler
        /// </summary>
        public virtual CeloxState PostbufferingFinished() {
            throw new NotValidStateException(string.Format("PostbufferingFinished is not valid inside this state = {0}", this.ToString()));
        }

        /// <summary>
        /// event handler
        /// </summary>
        public virtual CeloxState BathLevelEmfDetectionFinished() {
            throw new NotValidStateException(string.Format("BathLevelEmfDetectionFinished is not valid inside this state = {0}", this.ToString()));
        }

        /// <summary>
        /// event handler
        /// </summary>
        public virtual CeloxState EmfBathLevelLogFinished() {
            throw new NotValidStateException(string.Format("EmfBathLevelLogFinished is not valid inside this state = {0}", this.ToString()));
        }

        /// <summary>
        /// event handler
        /// </summary>
        public virtual CeloxState CjcFailure() {
            throw new NotValidStateException(string.Format("CjcFailure is not valid inside this state = {0}", this.ToString()));
        }


        /// <summary>
        /// handle timeout of the emf precise evaluation. This should not happen unless
        /// the probe has been left dipping. Then the measurement is aborted.
        /// </summary>
        public virtual CeloxState EmfEvaluationTimerExpired() {
            throw new NotValidStateException(string.Format("EmfEvaluationTimerExpired is not valid inside this state = {0}", this.ToString()));
        }

        /// <summary>
        /// handle an invalid start during EMF precise evaluation. This indicates the
        /// probe was left dipping.
        /// </summary>
        public virtual CeloxState InvalidEmfStartDetected() {
            throw new NotValidStateException(string.Format("InvalidEmfStartDetected is not valid inside this state = {0}", this.ToString()));
        }

        #endregion

        #region ctors
        /// <summary>
        /// standard Ctor.
        /// </summary>
        /// <param name="application"> celox application
        /// to own this state.</param>
        [CLSCompliant(false)]
        public CeloxState(Application.CeloxApplication application) {
            this._application = application;
            // The log entry is written before OnEnterState runs, so it marks the point at which
            // the derived state's entry action starts.
            MlgLogger.Instance.WriteLogEntryAssync(String.Format("place {0} Before OnEnterState from {1}", Application.Place, this.ToString()), CategorySource.State, TraceEventType.Information, PriorityFilter.Debug);
            // OnEnterState is a virtual call made from the base constructor, so it runs before the
            // derived constructor body. A derived OnEnterState must not depend on fields that the
            // derived constructor sets.
            this.OnEnterState();
        }
        #endregion
        /// <summary>
        /// Sets the maximum measurement timer from the bath temperature found by a signal analyzer.
        /// Temperature runs from HotMetalMinTempThreshold to HotMetalMaxTempThreshold, and the timeout runs
        /// from HotMetalMaxMeasurementTimeAt1250 to HotMetalMaxMeasurementTimeAt1400.
        /// </summary>
        public void HotMetalBathTempFound(SignalAnalyzerBase sender, EvaluatedResult result) {
            Double HMBTemp_min = SystemConfigurator.Instance.GetParameterValue<Double>(this.Application.Place,ParameterName.HotMetalMinTempThreshold);
            Double HMBTemp_max = SystemConfigurator.Instance.GetParameterValue<Double>(this.Application.Place, ParameterName.HotMetalMaxTempThreshold);
            Double currentTemp = result.Value;
            // The interpolation inputs are paired as the points (xMin, xMax) and (yMin, yMax),
            // that is (temperature, timeout). The x names do not mean the x axis alone.
            Double xMin = HMBTemp_min;
            Double xMax = SystemConfigurator.Instance.GetParameterValue<Double>(this.Application.Place, ParameterName.HotMetalMaxMeasurementTimeAt1250);
            Double yMin = HMBTemp_max;
            Double yMax = SystemConfigurator.Instance.GetParameterValue<Double>(this.Application.Place, ParameterName.HotMetalMaxMeasurementTimeAt1400);
            try {
                // For example, with points (1300, 60) and (1500, 120) and a bath temperature of
                // 1400, the result is 90 seconds.
                Double HMBTimeOut = Utils.GetLinearInterpolationResult(currentTemp,
                                                                 xMin,
                                                                 xMax,
                                                                 yMin,
                                                                 yMax);

                // The interpolation extrapolates past the configured temperature range. This clamp
                // and the next one keep the timeout within the two configured timeouts, whichever
                // of them is larger.
                if (HMBTimeOut < Math.Min(xMax,yMax)) {
                    HMBTimeOut = Math.Min(xMax, yMax);
                }

                if (HMBTimeOut > Math.Max(xMax,yMax)) {
                    HMBTimeOut = Math.Max(xMax, yMax);
                }


                // The timer changes only when the interpolation succeeds. On any exception the
                // previous NumberOfSeconds stays in force.
                this.Application.MaxMeasurementTimer.NumberOfSeconds = HMBTimeOut;
            }
            catch (DivideByZeroException ex) {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "There was an attempt to divide a value by zero in the linear interpolation algorithm.", TraceEventType.Error, PriorityFilter.High);
            }
            catch (Exception ex) {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "An exception was thrown in the linear interpolation algorithm.", TraceEventType.Error, PriorityFilter.None);
            }
        }


        /// <summary>
        /// No-op by default. States that take part in bath level EMF detection override this
        /// method.
        /// </summary>
        public virtual void StartBathLevelEmfDetection() {
        }


        /// <summary>
        /// No-op by default, so the result is dropped in states that do not override this method.
        /// </summary>
        public virtual void SetBathLevelEmfResult(EvaluatedResult bathLevelEmfResult) {

        }
    }
}
