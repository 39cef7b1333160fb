using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.QuikTap;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.HeatNumber;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.State
{
    /// <summary>
    /// State entered once a probe start is detected: records the sample, evaluates the channels and
    /// ends on abort, EMF timer expiry or an invalid EMF start.
    /// </summary>
    public class ProbeEvaluationState : CeloxState
    {
        /// <summary>
        /// Set once the primary channel (0) has an evaluation; after that, a wire break or CJC
        /// failure no longer marks the measurement as failed.
        /// </summary>
        private bool _firstChannelEvaluationQualityOneFound;

        public override void OnEnterState()
        {
            // The heat number is taken before recording starts, so the whole sample is stored
            // under it.
            Application.MeasurementData.HeatNumber = HeatNumberServerManager.Instance[Application.Place].NextHeatNumber;

            // aktivate the indexer for incrementing the sample index
            Application.Indexer.Activate();

            // Start recording the data for the channels
            Application.Recorder.StartRecording(Application.CurrentSample);

            // If the Bath Level was a agreading at the moment, we have to stop the functionality in the Sampling Interface
            // Further on the ADC has to be set to higher speed and higher resolution 
            bool isBathLevelMeasurement = Application.BathLevelEnabled;
            // The flag is cleared below, so this local keeps its value for the sample index check
            // at the end of the method.
            if (isBathLevelMeasurement)
            {
                MlgClientManager.Instance.Execute(new MlgOperationArgumentStopSearchingBathLevel { Place = Application.Place });
                Application.BathLevelEnabled = false;
                // Only called after BathLevelEnabled is cleared.
                Application.SetApplicationAdc();
            }

            Application.SendApplicationInfoToClients();

            // even during prebuffer display the green lamp stays off except when the indicator is set to true in config
            if (Application.ShowGreenLightDuringMeasurement)
            {
                // Yellow on means measuring; green only when the config asks for it.
                Application.Propagator.SendLampState(new Lamps { Green = OnOffState.On, Red = OnOffState.Off, Yellow = OnOffState.On }, OnOffState.Off);
            }
            else
            {
                Application.Propagator.SendLampState(new Lamps { Green = OnOffState.Off, Red = OnOffState.Off, Yellow = OnOffState.On }, OnOffState.Off);
            }

            // in QuikTap-Mode the secondary channel is not evaluated
            if (Application.CeloxPresetMode != Cynerix.MultilabGlobal.Service.CeloxApplication.Application.CeloxApplication.QuikTapPresetMode)
            {
                // Activate the timer which waits for a while, so that in the primary channel obtained values can be evaluated 
                // with values from the secondary channel. (That means we wait until the steatite has melted, so both channels have values) 
                Application.SecondaryChannelWaitTimer.Activate();

                // Activate the timer for restarting signal-analyzer for primary channel after x seconds
                Application.SignalAnalyzerFirstChannelDelay.Activate();
            }

            // Activate the maxMeasurementTimer
            // This timer expires if no evaluations are found
            // It is deactivated when all evaluations for both channels are found
            Application.MaxMeasurementTimer.Activate();

            // Activate the temperature observers for the temperature events
            if (Application.CeloxPresetMode == Cynerix.MultilabGlobal.Service.CeloxApplication.Application.CeloxApplication.QuikTapPresetMode)
            {
                Application.TemperatureObserver400.Activate();
                Application.TemperatureObserver800.Activate();
                Application.TemperatureObserver1200.Activate();
                Application.TemperatureObserver1400.Activate();
                Application.TemperatureObserver1500.Activate();

                // Row, counter and drop count are read once, so the resolver and the QuikTap info
                // sent to clients see the same values.
                var rowNumber = QuikTapDataStore.Instance.RowNumber;
                var rowCounter = QuikTapDataStore.Instance.RowCounter;
                var numberOfDrops = QuikTapDataStore.Instance.NumberOfDrops;

                var evaluationsResults = Application.QuikTapMetadataResolver.ResolveMetadata(rowNumber, rowCounter, numberOfDrops);

                // Each resolved result goes to the recorder, the calculator and the clients, so
                // all three hold the same set.
                foreach (var dummyEvaluatedResult in evaluationsResults)
                {
                    Application.Recorder.AddEvaluatedResultToChannel(dummyEvaluatedResult.ChannelNumber, dummyEvaluatedResult);
                    Application.Calculator.EvaluatedResults.Add(dummyEvaluatedResult);
                    Application.Propagator.SendEvaluatedResult(dummyEvaluatedResult);
                }
                Application.Propagator.SendQuikTapInfo(Application.Place, rowNumber, rowCounter, numberOfDrops);
            }

            // The measuring status is sent before the measurement time is stamped.
            Application.Propagator.SendStatus(MeasurementState.StartMeasuring, DateTime.Now, ErrorCode.NO_ERROR);
            Application.MeasurementData.SetMeasurementTimeToCurrent();

            // Checkmate measurements leave the last measured heat number as it was.
            if (!Application.MeasurementData.IsCheckmateMeasurement)
            {
                HeatNumberServerManager.Instance.UpdateLastMeasuredHeatNumber(Application.Place, Application.MeasurementData.HeatNumber);
            }

            // The flag is set before the prebuffer is sent.
            Application.PreBufferDataSent = true;
            Application.Propagator.SendPreBuffer(Application.MeasurementData.Channels);

            // Resends results already held in the channels so clients match the measurement data
            // after the prebuffer.
            foreach (var channel in Application.MeasurementData.Channels)
            {
                foreach (var eval in channel.EvaluatedResults)
                {
                    Application.Propagator.SendEvaluatedResult(eval);
                }
            }

            if (SystemConfigurator.Instance.GetParameterValue<bool>(Application.Place, ParameterName.EnableCheckmateDetection))
            {
                Application.PrimaryChannelCheckmateDetector.Activate();
            }
            Application.EmfEvaluationDetectorSecondaryChannel.Activate();
            Application.EmfEvaluationTimer.Activate();

            // Activate the start detector for primary channel - QuikTap supports a second probe so this has to be activated at this point
            // The start detector will not be activated when the bath level routine was started in this measurement
            // -> the bath level signalAnalyzer is running in this state - the bath level will be updated with the result from the bath level signalAnalyzer finished event
            if (Application.CeloxPresetMode == Cynerix.MultilabGlobal.Service.CeloxApplication.Application.CeloxApplication.QuikTapPresetMode)
            {
                Application.StartDetectorPrimaryChannel.Activate();
            }

            // Check if the bath level signalAnalyzer found a result and sample index result, if not we create the sampleIndex no eval result!
            bool isEvaluationFound = false;
            // Without a bath level run, or if the detector returns false, a no-eval sample index
            // result is created instead, so one of the two paths always produces a sample index
            // result.
            if (isBathLevelMeasurement)
            {
                Application.BathLevelSampleIndexDetector.ChannelData = Application.Recorder.GetChannelData();
                isEvaluationFound = Application.BathLevelSampleIndexDetector.TryCreateResult();
            }
            if (!isEvaluationFound)
            {
                Application.BathLevelSampleIndexDetector.CreateSampleIndexNoEvalResult();
            }
        }

        public ProbeEvaluationState(CeloxApplication.Application.CeloxApplication application)
            : base(application)
        {
        }

        public override CeloxState WireBreakChannel0()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                String.Format("Place {0} WireBreakChannel0 in {1}", Application.Place, ToString()),
                CategorySource.CoreProcessing,
                System.Diagnostics.TraceEventType.Information,
                PriorityFilter.Low);

            return InterruptMeasurement(ErrorCode.WIRE_BREAK);
        }

        public override CeloxState CjcFailure()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                String.Format("Place {0} CjcFailure in {1}", Application.Place, ToString()),
                CategorySource.CoreProcessing,
                System.Diagnostics.TraceEventType.Information,
                PriorityFilter.Low);

            return InterruptMeasurement(ErrorCode.NO_CJC);
        }

        /// <summary>
        /// Shared by wire break and CJC failure. It stops all four primary quality analyzers and
        /// keeps the best result found so far. The state stays unchanged.
        /// </summary>
        private CeloxState InterruptMeasurement(ErrorCode errorCode)
        {
            // set the measurementDone flag because we have no evaluation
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
                var evaluationResultList = new List<EvaluatedResult>
                {
                    Application.QualityOneSignalAnalyzerPrimaryChannel.EvaluatedResult,
                    Application.QualityTwoSignalAnalyzerPrimaryChannel.EvaluatedResult,
                    Application.QualityThreeSignalAnalyzerPrimaryChannel.EvaluatedResult,
                    Application.QualityFourSignalAnalyzerPrimaryChannel.EvaluatedResult
                }.Where(r => r != null);

                // Picks the result with the lowest Quality value; if all four are null, none is
                // kept and the error path below runs.
                var masterEvaluationResult = evaluationResultList.OrderBy(r => r.Quality).FirstOrDefault();
                if (masterEvaluationResult != null)
                {
                    Application.MeasurementData.AddEvaluatedResultToChannel(masterEvaluationResult.ChannelNumber, masterEvaluationResult);
                    Application.Propagator.SendEvaluatedResult(masterEvaluationResult);
                    Application.Calculator.EvaluatedResults.Add(masterEvaluationResult);
                    Application.CreatePlateauMarkerResult(masterEvaluationResult);

                    _firstChannelEvaluationQualityOneFound = true;
                }
            }

            // Checked again on purpose: the block above may have just set the flag, and then no
            // error is reported.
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
                String.Format("Place {0} EvaluationFound in {1}", Application.Place, ToString()),
                CategorySource.CoreProcessing,
                System.Diagnostics.TraceEventType.Information,
                PriorityFilter.Low);

            // Only channel 0 sets the flag; results on other channels are ignored here.
            if (channelNumber == 0)
            {
                // if we have found an evaluation on the master channel we don't have to wait for the evaluation on secondary channel and can stop the measurement
                _firstChannelEvaluationQualityOneFound = true;
            }

            return this;
        }

        public override CeloxState AbortApplication(ErrorCode errorCode)
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                String.Format("Place {0} AbortApplication in {1}", Application.Place, ToString()),
                CategorySource.CoreProcessing,
                System.Diagnostics.TraceEventType.Information,
                PriorityFilter.Low);

            // Both channels get the error, unlike InterruptMeasurement, which marks only channel
            // 0.
            Application.MeasurementData.MeasurementErrorCode = errorCode;
            Application.MeasurementData.SetChannelError(0, errorCode);
            Application.MeasurementData.SetChannelError(1, errorCode);
            Application.Propagator.SendApplicationError(errorCode);

            return new WaitingProbeRemovalState(Application);
        }

        public override CeloxState EmfEvaluationTimerExpired()
        {
            Application.EmfEvaluationDetectorSecondaryChannel.Deactivate();
            Application.EmfEvaluationTimer.Deactivate();

            return new StartMeasuringState(Application);
        }

        public override CeloxState InvalidEmfStartDetected()
        {
            Application.EmfEvaluationDetectorSecondaryChannel.Deactivate();
            Application.EmfEvaluationTimer.Deactivate();

            if (Application.DiscardEmfOnTempProbe)
            {
                // True when channel 0 has no result or only NoEvaluation results.
                if (Application.MeasurementData.Channels[0].EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Undefined) == 0)
                {
                    // This branch will be entered if a steatite error occured
                    if (Application.PrimaryChannelObserver.ChannelIsOpen)
                    {
                        // The new state is handed the wire break at once, so its handler decides
                        // what follows an open channel.
                        return new MeasuringOneChannelState(Application).WireBreakChannel0();
                    }
                    else
                    {
                        return new MeasuringOneChannelState(Application);
                    }
                }
                else
                {
                    // This branch will be entered if an evaluation was found on primary channel and the emf-event was within the submerged plateau.
                    // For example this can happen if the unit is hitting something in the bath and the measurement will be aborted.
                    if (Application.PrimaryChannelObserver.ChannelIsOpen)
                    {
                        return new MeasuringOneChannelState(Application).WireBreakChannel0();
                    }
                    else
                    {
                        // The evaluation on channel 0 is passed on, so the new state knows the
                        // primary channel already has a result.
                        return new MeasuringOneChannelState(Application).EvaluationFound(0);
                    }
                }
            }
            else
            {
                // Without DiscardEmfOnTempProbe, an invalid EMF start restarts like an expired EMF
                // timer.
                return new StartMeasuringState(Application);
            }
        }
    }
}
