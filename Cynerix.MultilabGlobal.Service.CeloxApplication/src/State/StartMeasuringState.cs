/*
 * Handles the start phase of a Celox measurement as a state. On entry it activates the
 * secondary-channel start detector and, only if it is inactive, the lance input detector. It then
 * answers application events by returning the next state. A secondary-channel start leads to
 * two-channel measuring, and expiry of the secondary-channel timer leads to one-channel measuring.
 * An abort, or the maximum timer in preset mode 8, leads to waiting for probe removal. Wire breaks
 * and CJC failures keep this state and may store the best primary-channel analyzer result instead
 * of reporting an error; EvaluationFound and InterruptMeasurement share a flag recording whether
 * channel 0 already has an evaluation.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.iM2.Logging;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.State
{
    [CLSCompliant(false)]
    public class StartMeasuringState : CeloxState
    {
        /// <summary>
        /// Set once a channel 0 evaluation is reported through EvaluationFound or taken from an
        /// analyzer in InterruptMeasurement. Once it is true, InterruptMeasurement neither picks
        /// another result nor reports its error code.
        /// </summary>
        private bool _firstChannelEvaluationQualityOneFound;

        public override void OnEnterState()
        {
            Application.StartDetectorSecondaryChannel.Activate();

            // Only an inactive detector is activated, so entering with the detector already
            // running leaves it as it is.
            if (Application.LanceInputDetector.State == General.State.ComponentState.Inactive)
            {
                Application.LanceInputDetector.Activate();
            }
        }

        public StartMeasuringState(Application.CeloxApplication application) : base(application){}

        /// <summary>
        /// In preset mode 8 the expired timer ends measuring without recording an error and moves
        /// straight to waiting for probe removal; in every other mode the base class decides.
        /// </summary>
        public override CeloxState MaximumMeasurementTimerExpired()
        {
            if (Application.CeloxPresetMode == 8)
            {
                MlgLogger.Instance.WriteLogEntryAssync(
                    $"Place {Application.Place} MaximumMeasurementTimerExpired in {ToString()}",
                    CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information,
                    PriorityFilter.CeloxApplication);
                return new WaitingProbeRemovalState(Application);
            }
            return base.MaximumMeasurementTimerExpired();
        }

        public override CeloxState SecondaryChannelTimerExpired()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                $"Place {Application.Place} SecondaryChannelTimerExpired in {ToString()}",
                CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information,
                PriorityFilter.CeloxApplication);

            // Counts channel 0 results whose quality is not Undefined. Zero means no usable
            // primary evaluation is stored yet, so the one-channel state is created without being
            // told of one.
            if (Application.MeasurementData.Channels[0].EvaluatedResults.Count(r => r.Quality != General.Result.EvaluatedResultQuality.Undefined) == 0)
            {
                // An open primary channel is passed to the new one-channel state as a wire break,
                // and the state that call returns becomes the next state instead of the
                // one-channel state itself.
                return Application.PrimaryChannelObserver.ChannelIsOpen ? new MeasuringOneChannelState(Application).WireBreakChannel0() : new MeasuringOneChannelState(Application);
            }
            else
            {
                // With a defined channel 0 result already stored, the new state is told of it
                // through EvaluationFound(0), whose returned state is used. An open channel still
                // takes precedence as a wire break.
                return Application.PrimaryChannelObserver.ChannelIsOpen ? new MeasuringOneChannelState(Application).WireBreakChannel0() : new MeasuringOneChannelState(Application).EvaluationFound(0);
            }
        }

        public override CeloxState StartDetectedSecondaryChannel()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                $"Place {Application.Place} StartDetectedSecondaryChannel in {ToString()}",
                CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information,
                PriorityFilter.CeloxApplication);
            // The wait timer is stopped before switching, so it cannot later raise
            // SecondaryChannelTimerExpired for a measurement that already uses two channels.
            Application.SecondaryChannelWaitTimer.Deactivate();
            if (Application.MeasurementData.Channels[0].EvaluatedResults.Count(r => r.Quality != General.Result.EvaluatedResultQuality.Undefined) == 0)
            {
                return new MeasuringTwoChannelsState(Application);
            }
            else
            {
                // Same test as on timer expiry: a stored defined channel 0 result is forwarded to
                // the two-channel state through EvaluationFound(0).
                return new MeasuringTwoChannelsState(Application).EvaluationFound(0);
            }
        }

        public override CeloxState WireBreakChannel0()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                $"Place {Application.Place} WireBreakChannel0 in {ToString()}",
                CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information,
                PriorityFilter.CeloxApplication);
            // Wire break and CJC failure share InterruptMeasurement and differ only in the error
            // code passed.
            return InterruptMeasurement(ErrorCode.WIRE_BREAK);
        }

        public override CeloxState CjcFailure()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                $"Place {Application.Place} CjcFailure in {ToString()}",
                CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information,
                PriorityFilter.CeloxApplication);
            return InterruptMeasurement(ErrorCode.NO_CJC);
        }

        /// <summary>
        /// Stops and deactivates the four primary-channel quality analyzers. If no channel 0
        /// evaluation is known yet, it tries to salvage one analyzer result, and only when none
        /// exists does it store errorCode on the measurement and on channel 0 and send it. The
        /// state itself is returned, so the measurement stays here.
        /// </summary>
        private CeloxState InterruptMeasurement(ErrorCode errorCode)
        {
            // The analyzers are told the measurement is done before their EvaluatedResult values
            // are read below.
            Application.QualityOneSignalAnalyzerPrimaryChannel.MeasurementIsDone();
            Application.QualityTwoSignalAnalyzerPrimaryChannel.MeasurementIsDone();
            Application.QualityThreeSignalAnalyzerPrimaryChannel.MeasurementIsDone();
            Application.QualityFourSignalAnalyzerPrimaryChannel.MeasurementIsDone();

            Application.QualityOneSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityTwoSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityThreeSignalAnalyzerPrimaryChannel.Deactivate();
            Application.QualityFourSignalAnalyzerPrimaryChannel.Deactivate();

            if (!_firstChannelEvaluationQualityOneFound)
            {
                var results = new List<General.Result.EvaluatedResult>()
                {
                    Application.QualityOneSignalAnalyzerPrimaryChannel.EvaluatedResult,
                    Application.QualityTwoSignalAnalyzerPrimaryChannel.EvaluatedResult,
                    Application.QualityThreeSignalAnalyzerPrimaryChannel.EvaluatedResult,
                    Application.QualityFourSignalAnalyzerPrimaryChannel.EvaluatedResult
                };
                // Analyzers without a result give null and are dropped. If all four are null,
                // FirstOrDefault yields null and the error block below runs.
                var foundResults = results.Where(r => r != null);
                // Ascending order by Quality takes the result with the lowest enum value. OrderBy
                // is stable, so on equal values the earlier analyzer in the list wins (One before
                // Two, and so on).
                var evaluatedResultForNotChangedQuality = foundResults.OrderBy(r => r.Quality).FirstOrDefault();

                if (evaluatedResultForNotChangedQuality != null)
                {
                    // The chosen result is stored under its own ChannelNumber, sent, added to the
                    // calculator's inputs and used for a plateau marker. Setting the flag
                    // afterwards makes the error block below skip.
                    Application.MeasurementData.AddEvaluatedResultToChannel(evaluatedResultForNotChangedQuality.ChannelNumber, evaluatedResultForNotChangedQuality);
                    Application.Propagator.SendEvaluatedResult(evaluatedResultForNotChangedQuality);
                    Application.Calculator.EvaluatedResults.Add(evaluatedResultForNotChangedQuality);
                    Application.CreatePlateauMarkerResult(evaluatedResultForNotChangedQuality);
                    _firstChannelEvaluationQualityOneFound = true;
                }
            }

            // Tested again because the block above may have just set the flag.
            if (!_firstChannelEvaluationQualityOneFound)
            {
                Application.MeasurementData.MeasurementErrorCode = errorCode;
                Application.MeasurementData.SetChannelError(0, errorCode);
                Application.Propagator.SendApplicationError(errorCode);
            }
            return this;
        }

        public override CeloxState EvaluationFound(int channelNumber)
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                $"Place {Application.Place} EvaluationFound in {ToString()}",
                CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information,
                PriorityFilter.CeloxApplication);

            // Only channel 0 counts; evaluations on other channels are logged but change nothing
            // here.
            if (channelNumber == 0)
            {
                _firstChannelEvaluationQualityOneFound = true;
            }
            return this;
        }

        public override CeloxState AbortApplication(ErrorCode errorCode)
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                $"Place {Application.Place} AbortApplication in {ToString()}",
                CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information,
                PriorityFilter.CeloxApplication);
            // Aborting records the error and switches the probe type to temperature. Unless EMF
            // logging for temperature-only measurements is on, it drops channel 1 before waiting
            // for probe removal.
            Application.MeasurementData.MeasurementErrorCode = errorCode;
            Application.MeasurementData.SetChannelError(0, errorCode);
            Application.Propagator.SendApplicationError(errorCode);
            Application.Probe = ProbeType.Temperature;

            if (!Application.LogEmfForTempOnlyMeasurements)
            {
                // RemoveAt throws if fewer than two channels exist, so this branch needs channel 1
                // to be present.
                Application.MeasurementData.Channels.RemoveAt(1); // Only keep temperature channel
            }
            return new WaitingProbeRemovalState(Application);
        }
    }
}
