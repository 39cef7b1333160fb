/*
 * Runs the temperature-only measurement of one channel and decides what happens when it ends.
 * Entering the state sets a temperature probe, drops the second channel unless EMF is logged for
 * temperature-only runs, and sets the display name. When the timer expires or a wire break or CJC
 * failure occurs and channel 0 has no result of defined quality, the best result from the four
 * primary-channel quality analyzers is stored, added to the calculator and sent to clients. Every
 * exit except a fixed-measurement evaluation moves on to WaitingProbeRemovalState.
 */
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.State {

    [CLSCompliant(false)]
    public class MeasuringOneChannelState : CeloxState {

        #region Abstract override methods


        /// <summary>
        /// Runs from the CeloxState constructor, so it executes before this class's own constructor
        /// body.
        /// </summary>
        public override void OnEnterState() {
            
            this.Application.Probe = ProbeType.Temperature;

            if (!this.Application.LogEmfForTempOnlyMeasurements) {
                // Index 1 is the second channel, so only channel 0 stays, and the rest of this
                // state works on channel 0 only.
                this.Application.MeasurementData.Channels.RemoveAt(1);
            }

            this.Application.MeasurementData.ApplicationDisplayName=SystemConfigurator.Instance.GetParameterValue<string>(Application.Place, ParameterName.CeloxApplicationDisplayName);
            
        }



        /// <summary>
        /// The constructor body is empty because the base constructor already stores the
        /// application, logs the entry and calls OnEnterState.
        /// </summary>
        public MeasuringOneChannelState(Application.CeloxApplication application)
            : base(application) {
        }

        #endregion

        #region new interface methods

        /// <summary>
        /// implementation of calculator MaxMeasurementTimeExpired
        /// </summary>
        /// <returns>WaitingProbeRemovalState state</returns>
        public override CeloxState MaximumMeasurementTimerExpired() {

            MlgLogger.Instance.WriteLogEntryAssync(
               string.Format("Place {0} MaximumMeasurementTimerExpired in {1}", Application.Place, this.ToString()),
               CategorySource.State,
               TraceEventType.Information,
               PriorityFilter.Debug);

            // Guards the channel 0 access below when the channel list is empty; in that case no
            // fallback result is looked for and the state still moves on.
            if (this.Application.MeasurementData.Channels.Count != 0) {
                // The analyzer fallback is used only if channel 0 has no result of defined
                // quality, so a result already found is never replaced.
                if (this.Application.MeasurementData.Channels[0].EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Undefined) == 0) {

                    // Results that are null or of Undefined quality are filtered out, so only real
                    // evaluations from the four analyzers compete.
                    var qevaluatedResults = (new List<EvaluatedResult>()
                                                {
                                                    this.Application.QualityOneSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                                    this.Application.QualityTwoSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                                    this.Application.QualityThreeSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                                    this.Application.QualityFourSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                                }).Where(r => r != null && r.Quality != EvaluatedResultQuality.Undefined);

                    // OrderBy sorts the Quality values in ascending order and takes the first one.
                    // For example, if only analyzers two and four have results, the one whose
                    // Quality sorts lower wins. With no results left, FirstOrDefault gives null.
                    var tevaluatedResult = qevaluatedResults.OrderBy(r => r.Quality).FirstOrDefault();

                    if (tevaluatedResult != null) {
                        SetEvaluationChannelOne(tevaluatedResult);
                    }
                }
            }

            // The transition happens whether or not a fallback result was found.
            return new WaitingProbeRemovalState(this.Application);
        }

        /// <summary>
        /// implementation of calculator EvaluationFound
        /// </summary>
        /// <param name="channelNumber">currently 1 only</param>
        /// <returns>current state if FixedMeasurement else WaitingProbeRemovalState</returns>
        public override CeloxState EvaluationFound(int channelNumber) {
           
            MlgLogger.Instance.WriteLogEntryAssync(
               string.Format("Place {0} EvaluationFound in {1}", Application.Place, this.ToString()),
               CategorySource.State,
               TraceEventType.Information,
               PriorityFilter.Debug);

            // Outside fixed-measurement mode, the maximum timer is deactivated before leaving. In
            // fixed mode the state stays and the timer keeps running, so
            // MaximumMeasurementTimerExpired can still end the measurement.
            if (!this.Application.FixedMeasurement) {
                this.Application.MaxMeasurementTimer.Deactivate();
                return new WaitingProbeRemovalState(this.Application);
            }

            return this;

        }

        /// <summary>
        /// evaluation results are written into channel objects and propagated
        /// </summary>
        private void SetEvaluationChannelOne(EvaluatedResult result) {

            MlgLogger.Instance.WriteLogEntryAssync(
                string.Format("Place {0} SetEvaluationChannelOne in {1}", Application.Place, this.ToString()),
                CategorySource.State,
                TraceEventType.Information,
                PriorityFilter.Debug);

            // The result goes to the channel data first, then to the calculator's list, then to
            // clients, so everything sent is already recorded.
            this.Application.MeasurementData.AddEvaluatedResultToChannel(result.ChannelNumber, result);
            this.Application.Calculator.EvaluatedResults.Add(result);
            this.Application.Propagator.SendEvaluatedResult(result);
        }

        public override CeloxState WireBreakChannel0() {
            
           
            MlgLogger.Instance.WriteLogEntryAssync(
               string.Format("Place {0} WireBreakChannel0 in {1}", Application.Place, this.ToString()),
               CategorySource.State,
               TraceEventType.Information,
               PriorityFilter.Debug);


            
            // A wire break ends the measurement through the shared interruption path, which may
            // still yield a result from data gathered so far.
            return InterruptMeasurement(ErrorCode.WIRE_BREAK);
        }

       

        public override CeloxState CjcFailure() {

            MlgLogger.Instance.WriteLogEntryAssync(
               string.Format("Place {0} CjcFailure in {1}", Application.Place, this.ToString()),
               CategorySource.State,
               TraceEventType.Information,
               PriorityFilter.Debug);
            

            // Same interruption path as a wire break, with NO_CJC as the error to report if no
            // result can be recovered.
            return InterruptMeasurement(ErrorCode.NO_CJC);
        }


        /// <summary>
        /// in any error case try to calculate the plateau marker using the current data
        /// </summary>
        /// <param name="errorCode">the error that stopped the measurement</param>
        /// <returns>WaitingProbeRemovalState</returns>
        private CeloxState InterruptMeasurement(ErrorCode errorCode) {

            // MeasurementIsDone is called on all four analyzers before their EvaluatedResult is
            // read below, so the fallback evaluation uses the data gathered so far. The analyzers
            // are then deactivated.
            this.Application.QualityOneSignalAnalyzerPrimaryChannel.MeasurementIsDone();
            this.Application.QualityTwoSignalAnalyzerPrimaryChannel.MeasurementIsDone();
            this.Application.QualityThreeSignalAnalyzerPrimaryChannel.MeasurementIsDone();
            this.Application.QualityFourSignalAnalyzerPrimaryChannel.MeasurementIsDone();

            this.Application.QualityOneSignalAnalyzerPrimaryChannel.Deactivate();
            this.Application.QualityTwoSignalAnalyzerPrimaryChannel.Deactivate();
            this.Application.QualityThreeSignalAnalyzerPrimaryChannel.Deactivate();
            this.Application.QualityFourSignalAnalyzerPrimaryChannel.Deactivate();

            // Unlike MaximumMeasurementTimerExpired, there is no check for an empty channel list
            // before reading channel 0.
            if (this.Application.MeasurementData.Channels[0].EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Undefined) == 0) {
                var qevaluatedResults = (new List<EvaluatedResult>()
                                            {
                                                this.Application.QualityOneSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                                this.Application.QualityTwoSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                                this.Application.QualityThreeSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                                this.Application.QualityFourSignalAnalyzerPrimaryChannel.EvaluatedResult,
                                            }).Where(r => r != null && r.Quality != EvaluatedResultQuality.Undefined);

                var tevaluatedResult = qevaluatedResults.OrderBy(r => r.Quality).FirstOrDefault();

                if (tevaluatedResult != null) {
                    this.Application.MeasurementData.AddEvaluatedResultToChannel(tevaluatedResult.ChannelNumber, tevaluatedResult);
                    this.Application.Propagator.SendEvaluatedResult(tevaluatedResult);
                    this.Application.Calculator.EvaluatedResults.Add(tevaluatedResult);

                    // A plateau marker is created only on this interruption path, and only for the
                    // chosen fallback result.
                    this.Application.CreatePlateauMarkerResult(tevaluatedResult);
                }
            }

            // Channel 0 is checked again after the fallback. The error is recorded and sent only
            // if even the analyzers gave nothing, so a wire break with a usable analyzer result
            // reports that result instead of WIRE_BREAK.
            if (this.Application.MeasurementData.Channels[0].EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Undefined) == 0) {
                this.Application.MeasurementData.MeasurementErrorCode = errorCode;
                this.Application.MeasurementData.SetChannelError(0, errorCode);
                this.Application.Propagator.SendApplicationError(errorCode);
            }

            return new WaitingProbeRemovalState(this.Application);
        }

        public override CeloxState AbortApplication(ErrorCode errorCode) {

            MlgLogger.Instance.WriteLogEntryAssync(
               string.Format("Place {0} AbortApplication in {1}", Application.Place, this.ToString()),
               CategorySource.State,
               TraceEventType.Information,
               PriorityFilter.Debug);

            // Unlike InterruptMeasurement, no fallback evaluation is tried. The error is always
            // written to the measurement, to channel 0 and to clients, even if results already
            // exist.
            this.Application.MeasurementData.MeasurementErrorCode = errorCode;
            this.Application.MeasurementData.SetChannelError(0, errorCode);
            this.Application.Propagator.SendApplicationError(errorCode);

            return new WaitingProbeRemovalState(this.Application);
        }
        #endregion
    }
}
