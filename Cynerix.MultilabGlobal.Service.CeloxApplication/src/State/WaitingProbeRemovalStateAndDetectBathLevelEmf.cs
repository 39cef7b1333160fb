/*
 * Runs the last phase of a Celox measurement, while the probe is removed and the bath level EMF is
 * detected and logged. On entry it picks a wired or wireless detection strategy from the place
 * type and deactivates components. It also handles wireless errors, sends intermediate results and
 * status, and shows the red lamp. It then configures and starts the start-delay, active and log
 * timers. Later events carry the phase on: StartBathLevelEmfDetection starts the strategy,
 * BathLevelEmfDetectionFinished verifies the strategy's results and sends the end-of-measurement
 * formulas, and EmfBathLevelLogFinished stops recording. The measurement is finalized once both
 * post-buffering and the EMF log have finished, or at once on a wire break.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;
using Cynerix.MultilabGlobal.Service.CeloxApplication.BathLevelEmfStrategies;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Status;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using JetBrains.Annotations;
using static Cynerix.MultilabGlobal.Service.Components.PostCalculator;
using System.Diagnostics.CodeAnalysis;
using Cynerix.MultilabGlobal.Clients.Classes;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.State
{
    [CLSCompliant(false)]
    public class WaitingProbeRemovalStateAndDetectBathLevelEmf : WaitingProbeRemovalStatebase
    {
        /// <summary>
        /// Set from outside through SetBathLevelEmfResult. When it is non-null at the end of
        /// detection, it is written to the info byte and a status word change is sent.
        /// </summary>
        internal EvaluatedResult BathLevelEmfResult { get; private set; }

        /// <summary>
        /// Bool value telling us, if post buffering was finished
        /// </summary>
        private bool _postBufferingFinished;

        /// <summary>
        /// Bool value telling us, if emf bath level log was finished
        /// </summary>
        private bool _emfBathLevelLogFinished;

        /// <summary>
        /// Created in OnEnterState. Start, VerifyResults and the 250 Hz recording all use it, so
        /// those events need OnEnterState to have run first.
        /// </summary>
        private IBathLevelEmfStrategy _bathLevelEmfStrategy;

        /// <summary>
        /// True if bath level EMF detection is finished
        /// </summary>
        private bool _bathlevelEmfDetectionFinished;

        [CLSCompliant(false)]
        public WaitingProbeRemovalStateAndDetectBathLevelEmf([NotNull] Application.CeloxApplication application) : base(application)
        {
        }

        private IBathLevelEmfStrategy CreateBathLevelEmfStrategy()
        {
            // Only a Wired place type gets the wired strategy; every other place type falls
            // through to the wireless one.
            if (SystemConfigurator.Instance.GetCurrentPlaceInformation(Application.Place).PlaceType == General.Place.PlaceType.Wired)
            {
                return new WiredDetectionStrategy();
            }

            return new WirelessDetectionStrategy();
        }

        public override void OnEnterState()
        {
            MlgLogger.Instance.WriteLogEntryAssync("Entered state " + GetType().Name, CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.CeloxApplication);
            
            _bathLevelEmfStrategy = CreateBathLevelEmfStrategy();
            MlgLogger.Instance.WriteLogEntryAssync("BathLevelEmf: initialized strategy '" + _bathLevelEmfStrategy.GetType().Name + "'", CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.InitOrConfig);
            
            _bathLevelEmfStrategy.Initiate(Application);

            DeactivateComponents();

            HandleWirelessErrors();

            TestEvaluationsFound();

            // Intermediate results are stored in the measurement data one by one and then sent
            // together in one call, before the status changes to waiting for probe removal.
            var results = Application.Calculator.DoCalculation(CalculationType.Intermediate);
            foreach (var result in results)
            {
                Application.MeasurementData.AddCalculatedResult(result);
            }
            Application.Propagator.SendCalculatedResult(results);
            Application.Propagator.SendStatus(MeasurementState.WaitingProbeRemoval, DateTime.Now, ErrorCode.NO_ERROR);

            ShowRedLamp();

            // log the configuration

            var totalDetectionTime = SystemConfigurator.Instance.GetParameterValue<double>(Application.Place, ParameterName.BathLevelEmf_DetectionDuration);
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("BathLevelEmf configuration: TotalDetectionDuration={0}s", totalDetectionTime), CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.InitOrConfig);

            // configuration for restricted bath level detection
            if (Application.CeloxPresetMode == 5)
            {
                // The sample index and the window parameters are combined directly with the
                // duration in seconds, and the results go into NumberOfSeconds, so this arithmetic
                // treats the index as a count of seconds.
                double currentIndex = Application.Indexer.CurrentSample.SampleIndex;

                var limitedWindowStart = SystemConfigurator.Instance.GetParameterValue<double>(Application.Place, ParameterName.BathLevelEmf_MultilanceSearchWindow_Start);
                var limitedWindowEnd = SystemConfigurator.Instance.GetParameterValue<double>(Application.Place, ParameterName.BathLevelEmf_MultilanceSearchWindow_End);
                // Example: window [10;40], current index 25, duration 30. The end is min(40, 55) =
                // 40, the delay is max(0, 10-25) = 0, and the interval is min(30, 15) = 15, so
                // detection starts now for 15 s. With index 5 instead, the end is min(40, 35) =
                // 35, the delay is 5 and the interval is min(25, 30) = 25.
                var recalculatedLimitedWindowEnd = Math.Min(limitedWindowEnd, currentIndex + totalDetectionTime);

                // starting from current sample (START state), we lazily delay also the delay start
                var startDelay = Math.Max(0, limitedWindowStart - currentIndex);

                // this will ensure, that detection won't exceed the restricted window
                var detectionInterval = Math.Min(recalculatedLimitedWindowEnd - limitedWindowStart, recalculatedLimitedWindowEnd - currentIndex);
                
                Application.BathLevelEmfStartDelayTimer.NumberOfSeconds = startDelay;
                Application.BathLevelEmfActiveTimer.NumberOfSeconds = detectionInterval;
                Application.BathLevelEmfActiveTimer.InitializeComponent();

                MlgLogger.Instance.WriteLogEntryAssync(string.Format("BathLevelEmf configuration: LimitedDetectionWindow=[{0};{1}]", limitedWindowStart, limitedWindowEnd), CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.InitOrConfig);
                MlgLogger.Instance.WriteLogEntryAssync(string.Format("BathLevelEmf configuration: RecalculatedLimitedDetectionWindow=[{0};{1}]", limitedWindowStart, recalculatedLimitedWindowEnd), CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.InitOrConfig);

                MlgLogger.Instance.WriteLogEntryAssync(string.Format("BathLevelEmf: start detection (CurrentSampleIndex={0}|start/end delay from current sample=[{1};{2}])", currentIndex, startDelay, startDelay + detectionInterval), CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.InitOrConfig);
            }
            else
            {
                // standard bath level detection
                Application.BathLevelEmfStartDelayTimer.NumberOfSeconds = 0;
                // Standard detection starts without delay and runs, like the EMF log, for the full
                // configured duration.
                Application.BathLevelEmfActiveTimer.NumberOfSeconds = totalDetectionTime;
                Application.BathLevelEmfActiveTimer.InitializeComponent();

                Application.EmfBathLevelLogTimer.NumberOfSeconds = totalDetectionTime;
            }

            MlgLogger.Instance.WriteLogEntryAssync("BathLevelEmf: start detection", CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.InitOrConfig);
            // The log timer is activated in both branches. The start-delay timer is initialized
            // only after its NumberOfSeconds was set above, and is activated last.
            Application.EmfBathLevelLogTimer.Activate();
            Application.BathLevelEmfStartDelayTimer.InitializeComponent();
            Application.BathLevelEmfStartDelayTimer.Activate();
        }

        public override CeloxState PostbufferingFinished()
        {
            // Post-buffering and the end of the EMF log may arrive in either order. Each sets its
            // own flag, and whichever arrives second triggers FinalizeMeasurement.
            _postBufferingFinished = true;

            MlgLogger.Instance.WriteLogEntryAssync(
                $"Place {Application.Place} PostbufferingFinished in {ToString()}",
                CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information,
                PriorityFilter.CeloxApplication);

            if (_postBufferingFinished && _emfBathLevelLogFinished)
            {
                FinalizeMeasurement();
            }

            return this;
        }

        public override CeloxState BathLevelEmfDetectionFinished()
        {
            MlgLogger.Instance.WriteLogEntryAssync("BathLevelEmf: detection timer elapsed", CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.InitOrConfig);
            var clientManager = MlgClientManager.Instance;
            // Detection is stopped through the client manager and both EMF lance detectors are
            // deactivated before the strategy verifies its results.
            clientManager.Execute(new MlgOperationArgumentStopBathLevelEmfDetection { Place = Application.Place });

            Application.BathLevelEmfLanceInputDetectorQualityOne.Deactivate();
            Application.BathLevelEmfLanceInputDetectorQualityTwo.Deactivate();

            // let the strategy verify it's detection results
            _bathLevelEmfStrategy.VerifyResults(Application);

            MlgLogger.Instance.WriteLogEntryAssync("Calculating formulas", CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.InitOrConfig);
            // End-of-measurement formulas go to the recorder and are collected into a new list
            // that is sent in one call below. When no formulas come back, an empty list is still
            // sent.
            var calculatedResults = Application.Calculator.DoCalculation(CalculationType.EndOfMeasurement);
            var listOfResults = new List<CalculatedResult>();
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("BathLevelEmf: calculator returned {0} valid formulas'", calculatedResults.Count), CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.InitOrConfig);

            foreach (var calculatedResult in calculatedResults)
            {
                Application.Recorder.AddCalculatedResult(calculatedResult);
                listOfResults.Add(calculatedResult);
            }

            if (BathLevelEmfResult != null)
            {
                BathLevelEmfInfoByte.Instance.SetEvaluatedResult(Application.Place, BathLevelEmfResult);
                var arg = StatusWord.StatusWordChanged(Application.Place);
                MlgClientManager.Instance.Execute(arg);
            }

            Application.Propagator.SendCalculatedResult(listOfResults);
            Application.Propagator.SendStatus(MeasurementState.WaitingProbeRemoval, DateTime.Now, ErrorCode.NO_ERROR);

            // Transmission complete follows the results and the status. The state is kept, because
            // finalizing waits for the log and post-buffering events.
            Application.Propagator.SendTransmissionComplete();

            return this;
        }

        public override CeloxState EmfBathLevelLogFinished()
        {
            MlgLogger.Instance.WriteLogEntryAssync("BathLevelEmf: total log timer elapsed", CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.InitOrConfig);
            
            _emfBathLevelLogFinished = true;

            // The regular recording is stopped before any 250 Hz samples are retrieved and added
            // to the recorder.
            Application.Recorder.StopRecording();
            Record250HzWiredData();

            if (_postBufferingFinished && _emfBathLevelLogFinished)
            {
                FinalizeMeasurement();
            }

            return this;
        }

        /// <summary>
        /// Adds high-frequency EMF samples only when the wired strategy is in use and the recorder
        /// is set to record them. It fetches the samples using the timestamp of the last channel 0
        /// sample and the strategy's starting 250 Hz index, then deactivates the 250 Hz recorder;
        /// if nothing comes back it logs a warning and adds nothing.
        /// </summary>
        private void Record250HzWiredData()
        {
            var wiredStrategy = _bathLevelEmfStrategy as WiredDetectionStrategy;
            
            if (wiredStrategy == null || !Application.Recorder.RecordHighFrequencySamplesBathLevelEmf)
            {
                return;
            }

            // Last() throws when channel 0 has no samples, so at least one recorded sample is
            // required here.
            var timestampOfInterest = Application.MeasurementData
                .Channels[0]
                .Samples
                .Last()
                .Timestamp;

            Application.BathLevelEmf250HzSampleRecorder.Deactivate();

            var emfSamples = Application.BathLevelEmf250HzSampleRecorder.RetrieveIndexedSamples(timestampOfInterest, wiredStrategy.StartingPoint250HzSampleIndex);

            if (!emfSamples.Any())
            {
                MlgLogger.Instance.WriteLogEntryAssync("BathLevelEmf: unable to retrieve 250hz data from PLC", CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Warning, PriorityFilter.CampaignCounter);
                return;
            }

            Application.Recorder.Add250HzSamples(emfSamples);
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("BathLevelEmf: {0} samples recorded @ 250hz", emfSamples.Length), CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information, PriorityFilter.CampaignCounter);
        }

        public override CeloxState WireBreakChannel0()
        {
            MlgLogger.Instance.WriteLogEntryAssync(
                $"Place {Application.Place} WireBreakChannel0 in {ToString()}",
                CategorySource.ComponentsPlaces, System.Diagnostics.TraceEventType.Information,
                PriorityFilter.CeloxApplication);

            // A wire break in this phase records the 250 Hz data and finalizes straight away,
            // without waiting for post-buffering or the end of the EMF log.
            Record250HzWiredData();

            FinalizeMeasurement();

            return this;
        }

        /// <summary>
        /// Stops the primary channel observer and the CJC monitor. It sends the
        /// post-calculation-finished status with the measurement's own timestamp and error code,
        /// saves the measurement and resets the ADC. Only then does it signal that the application
        /// is done, and it stops sample processing last.
        /// </summary>
        private void FinalizeMeasurement()
        {
            Application.PrimaryChannelObserver.Deactivate();
            Application.CjcStateMonitor.Deactivate();

            Application.Propagator.SendStatus(MeasurementState.PostCalculationFinished, Application.MeasurementData.Timestamp, Application.MeasurementData.MeasurementErrorCode);
            SaveMeasurement();
            Application.ResetAdc();

            Application.FireApplicationDone();

            Application.StopProcessingSamples();
        }

        public override void StartBathLevelEmfDetection()
        {
            // Uses the strategy created in OnEnterState, so this needs the state to have been
            // entered first.
            _bathLevelEmfStrategy.Start(Application);
        }

        public override void SetBathLevelEmfResult(EvaluatedResult bathLevelEmfResult)
        {
            BathLevelEmfResult = bathLevelEmfResult;
        }
    }
}
