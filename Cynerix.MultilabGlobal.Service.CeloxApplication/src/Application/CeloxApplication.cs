/*
 * Runs one measurement at a place over a primary channel 0, which is checked against the
 * temperature thresholds, and a secondary channel 1, which is checked against the EMF thresholds.
 * The constructor reads the preset mode, display name and seconds unit. InitializeComponents
 * builds every detector, timer, analyzer and observer from SystemConfigurator parameters, passes
 * them to PrepareComponentChain and subscribes their events. It then sets State to a new
 * ReadyToMeasureState. From then on, component events and the overridden hooks
 * (ExternalEventOccured, AbortApplication, the ADC methods) drive the run. Most handlers send
 * results to Recorder, Calculator.EvaluatedResults and Propagator, and most replace State with
 * whatever the current state's transition method returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.CeloxApplication.Helpers;
using Cynerix.MultilabGlobal.Service.CeloxApplication.State;
using Cynerix.MultilabGlobal.Service.Components;
using Cynerix.MultilabGlobal.Service.Components.BathLevelEmf;
using Cynerix.MultilabGlobal.Service.Components.BathLevelEmf.WirelessDetection;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.PreviewFeatures;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.CeloxApplication.Application
{
    /// <summary>
    /// The class derives from ApplicationBase and overrides its parameter validation, component
    /// setup, ADC configuration and external-event hooks. MeasurementData, Place, Probe,
    /// ApplicationIsDone and ApplicationAborted are used here but declared in the base class.
    /// </summary>
    [CLSCompliant(false)]
    public class CeloxApplication : ApplicationBase
    {
        #region constants
        /// <summary>
        /// These preset-mode values are compared with CeloxParameterPresetMode.
        /// </summary>
        internal const int MultiLanceTsoPresetMode = 5;
        /// <summary>
        /// Only QuikTapPresetMode is compared with CeloxPresetMode in this class. That comparison
        /// selects the checkmate detector class, starts the delay timers inside the start handlers,
        /// runs intermediate calculations after each QualityOne result, and decides whether
        /// OnTriggerQuikTapStart logs an error.
        /// </summary>
        internal const int QuikTapPresetMode = 8;

        /// <summary>
        /// Filters the current application details when display positions and result lists are
        /// built. It is also passed to every EvaluationLink lookup that supplies a result's
        /// NumberOfDecimals.
        /// </summary>
        private const int APPLICATION_TYPE_ID = 1;
        #endregion

        #region private members
        /// <summary>
        /// Filled in InitializeComponents with the display value IDs of every matching application
        /// detail, in enumeration order, keeping duplicates. Components assigned _displayPositions
        /// share this list instance. Components assigned _displayPositions.ToArray() get a snapshot
        /// taken at build time.
        /// </summary>
        private List<int> _displayPositions;
        #endregion

        #region public props
        /// <summary>
        /// Assigned from the DiscardEmfForTempProbes parameter at the start of every
        /// InitializeComponents call. This class only writes it.
        /// </summary>
        public bool DiscardEmfOnTempProbe;

        /// <summary>
        /// Fixed in the constructor from the LogEmfChannelForTempOnlyMeasurement preview feature.
        /// The private setter keeps it read-only outside this class.
        /// </summary>
        public bool LogEmfForTempOnlyMeasurements { get; private set; }

        /// <summary>
        /// Get-only and read once in the constructor. A later change to the
        /// CeloxParameterPresetMode parameter does not reach this instance.
        /// </summary>
        public int CeloxPresetMode { get; }

        /// <summary>
        /// Returns null until InitializeComponents has created _displayPositions, because of the
        /// null-conditional operator.
        /// </summary>
        public IEnumerable<int> DisplayPositions => _displayPositions?.AsEnumerable();

        /// <summary>
        /// Most handlers assign State = State.Transition(), so each transition method on the
        /// current state object chooses the next state object.
        /// </summary>
        public CeloxState State { get; set; }
        public bool ShowGreenLightDuringMeasurement { get; set; }
        public bool FixedMeasurement { get; set; }
        /// <summary>
        /// Must be set before InitializeComponents. There it forces StartToEnd evaluation on both
        /// channels and, in the QuikTap preset, selects QuikTapCalibrationCheckmateDetector.
        /// </summary>
        public bool QuikTapCalibrationMode { get; set; }
        /// <summary>
        /// Controls SetApplicationAdc. When true, the 50 Hz suppression filter is disabled and
        /// EnableBathLevel is sent. When false and an EMF quality is on, wireless EMF detection is
        /// started after the ADC configuration.
        /// </summary>
        public bool BathLevelEnabled { get; set; }

        /// <summary>
        /// True when either EMF quality flag is set. InitializeComponents reads it for
        /// high-frequency recording, so both quality flags must be set before that call.
        /// </summary>
        public bool BathLevelEmfEnabled => BathLevelEmfQualityOneEnabled || BathLevelEmfQualityTwoEnabled;
        public bool BathLevelEmfQualityOneEnabled { get; set; }
        public bool BathLevelEmfQualityTwoEnabled { get; set; }
        public bool BathLevelEmf_EmfEvalWindowOffsetEnabled { get; set; }
        public int BathLevelEmf_EmfEvalWindowOffset { get; set; }

        /// <summary>
        /// Sends application info, evaluated results and calculated results. Almost every result
        /// handler in this class ends with a Propagator call.
        /// </summary>
        public MeasurementPropagator Propagator { get; private set; }
        /// <summary>
        /// Channel 0 start detector. Its handler deactivates it on the first StartDetected, so a
        /// run sees at most one primary start per activation.
        /// </summary>
        public UsaStartDetector StartDetectorPrimaryChannel { get; private set; }
        /// <summary>
        /// Channel 1 start detector. Only a true StartDetected argument counts; a false one is
        /// ignored by the handler.
        /// </summary>
        public UsaStartDetector StartDetectorSecondaryChannel { get; private set; }
        /// <summary>
        /// A second detector on channel 1 that uses the EMF min/max thresholds with a debounce of
        /// one sample. A true StartDetected moves State through InvalidEmfStartDetected.
        /// </summary>
        public UsaStartDetector EmfEvaluationDetectorSecondaryChannel { get; private set; }
        /// <summary>
        /// Counts EmfSignalEvalutionToDiscardEmfForTempProbes seconds in sample steps. When it
        /// elapses, State moves through EmfEvaluationTimerExpired.
        /// </summary>
        public SampleTimer EmfEvaluationTimer { get; private set; }
        /// <summary>
        /// Records channels 0, 1 and 2 into MeasurementData with the configured pre and post
        /// buffers. Its MeasurementEnd event moves State through PostbufferingFinished.
        /// </summary>
        public MeasurementRecorder Recorder { get; private set; }

        /// <summary>
        /// The four analyzers per channel differ only in window height, window length and the
        /// quality they stamp. Only QualityOne results are recorded, propagated and passed to
        /// State; results of other qualities only stop their analyzer.
        /// </summary>
        public WindowSignalAnalyzerBase QualityOneSignalAnalyzerPrimaryChannel { get; private set; }
        public WindowSignalAnalyzerBase QualityTwoSignalAnalyzerPrimaryChannel { get; private set; }
        public WindowSignalAnalyzerBase QualityThreeSignalAnalyzerPrimaryChannel { get; private set; }
        public WindowSignalAnalyzerBase QualityFourSignalAnalyzerPrimaryChannel { get; private set; }

        /// <summary>
        /// Built with the sample interval and added to the component chain; none of its events are
        /// handled in this class.
        /// </summary>
        public SampleIndexer Indexer { get; private set; }

        public WindowSignalAnalyzerBase QualityOneSignalAnalyzerSecondaryChannel { get; private set; }
        public WindowSignalAnalyzerBase QualityTwoSignalAnalyzerSecondaryChannel { get; private set; }
        public WindowSignalAnalyzerBase QualityThreeSignalAnalyzerSecondaryChannel { get; private set; }
        public WindowSignalAnalyzerBase QualityFourSignalAnalyzerSecondaryChannel { get; private set; }

        /// <summary>
        /// Collects every evaluated result handed to it during the run. In the QuikTap preset,
        /// DoCalculation(Intermediate) runs over that collection after each QualityOne channel
        /// result.
        /// </summary>
        public PostCalculator Calculator { get; private set; }
        /// <summary>
        /// The delay timers hold back analyzer start after a channel start. When one elapses, its
        /// QualityOne analyzer starts, and the other three start only if curve grading is enabled
        /// at that moment.
        /// </summary>
        public SampleTimer SignalAnalyzerFirstChannelDelay { get; private set; }
        public SampleTimer SignalAnalyzerSecondChannelDelay { get; private set; }
        /// <summary>
        /// Runs for SecondaryChannelTime seconds. When it elapses, it deactivates itself and moves
        /// State through SecondaryChannelTimerExpired.
        /// </summary>
        public SampleTimer SecondaryChannelWaitTimer { get; private set; }
        /// <summary>
        /// Runs for MaxTemperatureMeasurementTime seconds. When it elapses, it finishes and
        /// deactivates all eight channel analyzers before State moves on.
        /// </summary>
        public SampleTimer MaxMeasurementTimer { get; private set; }
        /// <summary>
        /// These three properties start as NaN, and ValidateParameters throws while any of them is
        /// still NaN. The timers copy the values when they are built, so a change after
        /// InitializeComponents does not reach existing timers. MaxCeloxMeasurementTime is only
        /// validated in this class.
        /// </summary>
        public double MaxCeloxMeasurementTime { get; set; } = double.NaN;
        public double MaxTemperatureMeasurementTime { get; set; } = double.NaN;
        public double SecondaryChannelTime { get; set; } = double.NaN;
        /// <summary>
        /// Watches channel 0 voltage against the min/max valid voltage of the ADC gain burnout
        /// config for the configured thermocouple. Its ChannelOpen event is handled as a wire
        /// break.
        /// </summary>
        public VoltageBasedChannelObserver PrimaryChannelObserver { get; private set; }
        /// <summary>
        /// The concrete class depends on the preset mode and calibration flag. A true
        /// CheckmateMeasurementDetected argument switches the heat number to the checkmate
        /// identifier.
        /// </summary>
        public ICheckmateMeasurementDetector PrimaryChannelCheckmateDetector { get; private set; }
        /// <summary>
        /// Built on channel 0. Its sample-state changes matter only when the new state is NoCJC,
        /// which leads to CjcFailure.
        /// </summary>
        public TempSampleStateMonitor CjcStateMonitor { get; private set; }
        /// <summary>
        /// A StartToEnd analyzer using the proportional time-based window. Its results go only to
        /// State.HotMetalBathTempFound, not to Recorder, Calculator or Propagator.
        /// </summary>
        public WindowSignalAnalyzerBase HotMetalMeasurementTimeAnalyzer { get; private set; }
        /// <summary>
        /// Activated by each BathLevel external event, with the event timestamp as its reference.
        /// </summary>
        public LanceInputDetector LanceInputDetector { get; private set; }
        /// <summary>
        /// Gets the BathLevel event timestamp as FirstTimeStamp and the TimeStampDIO value as
        /// SecondTimeStamp. It reports a millisecond result with zero decimals and deactivates
        /// after one report.
        /// </summary>
        public TimeDelayDetector BathLevelDelayDetector { get; private set; }
        /// <summary>
        /// Its Timestamp comes from the SampleTime entry of a BathLevel event. Its results are
        /// recorded on channel 0, sent and collected.
        /// </summary>
        public DelayedSampleIndexDetector BathLevelSampleIndexDetector { get; private set; }
        /// <summary>
        /// Both EMF timers are built with only a sample interval. When the start-delay timer
        /// elapses, it starts the active timer and the three EMF sample index detectors.
        /// </summary>
        public SampleTimer BathLevelEmfStartDelayTimer { get; private set; }
        public SampleTimer BathLevelEmfActiveTimer { get; private set; }
        /// <summary>
        /// Runs SCConfAppBathLevelEmfLoggingTime seconds. When it elapses, State moves through
        /// EmfBathLevelLogFinished.
        /// </summary>
        public SampleTimer EmfBathLevelLogTimer { get; private set; }
        /// <summary>
        /// The quality-one analyzer's detector uses channel 0 and channel 1 filters and rise
        /// thresholds. The quality-two detector watches channel 1 only.
        /// </summary>
        public BathLevelEmfAnalyzer BathLevelEmfAnalyzerQualityOne { get; private set; }
        public BathLevelEmfAnalyzer BathLevelEmfAnalyzerQualityTwo { get; private set; }
        /// <summary>
        /// Both read the same place-specific lance position buffer. Only quality-one positions are
        /// recorded and propagated; quality-two positions are only logged.
        /// </summary>
        public LanceInputDetector BathLevelEmfLanceInputDetectorQualityOne { get; private set; }
        public LanceInputDetector BathLevelEmfLanceInputDetectorQualityTwo { get; private set; }
        /// <summary>
        /// Real-time and quality-one index results are recorded on channel 1, collected and sent.
        /// Quality-two index results only reach State.
        /// </summary>
        public SampleIndexDetector BathLevelEmfSampleIndexDetectorRealTime { get; private set; }
        public SampleIndexDetector BathLevelEmfSampleIndexDetectorQualityOne { get; private set; }
        public SampleIndexDetector BathLevelEmfSampleIndexDetectorQualityTwo { get; private set; }
        public BathLevelEmf250HzSampleRecorder BathLevelEmf250HzSampleRecorder { get; private set; }
        /// <summary>
        /// A prebuilt result for the BLpBJ evaluation type with Value 0, State NoCalculation and
        /// Quality Undefined. Its display position is resolved once, when it is built.
        /// </summary>
        public Cynerix.MultilabGlobal.Service.General.Result.EvaluatedResult BathLevelEmfJumpNoEval { get; private set; }

        /// <summary>
        /// Gates only the LanceInputDetector handler. While it is false, lance results are recorded
        /// and collected but not propagated. This class only reads it.
        /// </summary>
        public bool PreBufferDataSent { get; set; }
        /// <summary>
        /// Five channel-0 observers with fixed targets from 400 to 1500 degrees Celsius. All share
        /// TemperatureObserver_EvaluationFound and report in the seconds unit.
        /// </summary>
        public TemperatureObserver TemperatureObserver400 { get; private set; }
        public TemperatureObserver TemperatureObserver800 { get; private set; }
        public TemperatureObserver TemperatureObserver1200 { get; private set; }
        public TemperatureObserver TemperatureObserver1400 { get; private set; }
        public TemperatureObserver TemperatureObserver1500 { get; private set; }

        public QuikTapMetadataResolver QuikTapMetadataResolver { get; private set; }
        /// <summary>
        /// In the QuikTap preset it starts with the secondary channel start. After 0.5 s it hands
        /// over to QuikTapSecondaryChannelStopDetector.
        /// </summary>
        public SampleTimer QuikTapSecondaryChannelDelayTimerForStopThresholdDetector { get; private set; }
        /// <summary>
        /// Waits for 3 consecutive samples against QuiKTapEmfStopThreshold. When a stop is
        /// detected, all four secondary analyzers are deactivated.
        /// </summary>
        public QuikTapSecondaryChannelStopDetector QuikTapSecondaryChannelStopDetector { get; private set; }
        #endregion

        #region constructors
        /// <summary>
        /// Only reads configuration; components are built later in InitializeComponents. The heat
        /// number set here is replaced if a checkmate measurement is detected.
        /// </summary>
        public CeloxApplication(Cynerix.MultilabGlobal.Service.General.Place.Places place, string heatNumber) : base(place)
        {
            MeasurementData.HeatNumber = heatNumber;
            // Stored in MeasurementData once. GetApplicationInfo reads the same parameter again on
            // every call.
            MeasurementData.ApplicationDisplayName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.CeloxApplicationDisplayName);

            LogEmfForTempOnlyMeasurements = PreviewFeatureManager.IsFeatureEnabled(Features.LogEmfChannelForTempOnlyMeasurement);

            // Read once, here. Every later QuikTap comparison in this class uses this value.
            CeloxPresetMode = SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.CeloxParameterPresetMode);

            //Init celox units
            using (DataManager dm = new DataManager())
            {
                // UnitSeconds is get-only, so it can be assigned only in a constructor. It is the
                // unit of the plateau markers and of the temperature observer and plateau entries
                // in the available results.
                UnitSeconds = Unit.GetUnitByAbbreviation("s", LanguageEnum.ENG);
            }
        }
        #endregion

        /// <summary>
        /// Validates the parameters for the sensor in use
        /// </summary>
        protected override void ValidateParameters()
        {
            // The checks run in a fixed order, so the first unset property decides the message.
            // For example, with all three still NaN, the maximum measurement time message is
            // thrown.
            if (Double.IsNaN(MaxTemperatureMeasurementTime))
                throw new NotProperlyInitializedException("Maximum measurement time needs to be set");
            if (Double.IsNaN(SecondaryChannelTime))
                throw new NotProperlyInitializedException("Secondary channel come up time period needs to be set");
            if (Double.IsNaN(MaxCeloxMeasurementTime))
                throw new NotProperlyInitializedException("Maximum measurement time for two channels needs to be set");

        }

        /// <summary>
        /// Creates and initializes all components used by this application
        /// </summary>
        protected override void InitializeComponents()
        {
            // Logged before any component exists, so the log shows an initialization attempt even
            // when a lookup below throws.
            MlgLogger.Instance.WriteLogEntryAssync(
              $"Place {Place} InitializeComponents in {this}", CategorySource.Service,
              TraceEventType.Information, PriorityFilter.CeloxApplication);

            // Read before any component is built, so it reflects the parameters current at this
            // call.
            DiscardEmfOnTempProbe = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.DiscardEmfForTempProbes);

            //Create new components and initialize them
            StartDetectorPrimaryChannel = new UsaStartDetector
            {
                ChannelNumber = 0,
                MaximumTreshold = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMaximumTreshold),
                MinimumTreshold = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMinimumTreshold),
                StartDebounce = SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.CeloxTmpStartDebounce),
                FireOnEnd = true
            };
            // Uses the same CeloxTmp min/max thresholds as the four primary analyzers and the
            // CeloxTmpStartDebounce also given to the checkmate detector. Every component gets its
            // properties before its InitializeComponent call, and this order is kept throughout
            // the method.
            StartDetectorPrimaryChannel.InitializeComponent();

            // BlueLampEnabled is copied from the current basic setup at build time, so a later
            // setup change needs a new InitializeComponents.
            Propagator = new MeasurementPropagator
            {
                BlueLampEnabled = BasicSetup.GetCurrentSetup().BlueLampEnabled,
                Place = Place,
                ChannelNumbers = new List<int> { 0, 1, 2 }//Not used anymore. Since (automatch) channel can change, we adjust channelnumber dynamically to (0). Keep it for CJC channel at channel 2
            };//CJC channel at channel 2
            Propagator.InitializeComponent();

            // RecordHighFrequencySamplesBathLevelEmf is true only when the preview feature is on
            // and BathLevelEmfEnabled is already true here. For example, with the feature on but
            // both quality flags false, no high-frequency EMF samples are recorded.
            Recorder = new MeasurementRecorder
            {
                Measurement = MeasurementData,
                PostBufferSize = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.PostBufferSize),
                PreBufferSize = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.PreBufferSize),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval),
                ChannelNumberToRecord = new List<int> { 0, 1, 2 },//PrimaryChannel, SecondaryChannel, CJC
                RecordHighFrequencySamplesBathLevelEmf = PreviewFeatureManager.IsFeatureEnabled(Features.BathLevelEmfRecordHighFrequencySamples)
                    && BathLevelEmfEnabled, //Only record EMF for bath level dango on celox if EMF preview feature and bath level emf is True
            };
            Recorder.InitializeComponent();

            // The evaluation type enums select the analyzer classes; calibration mode then
            // overrides both to StartToEnd.
            EvaluationType evalPrimaryCanal = SystemConfigurator.Instance.GetParameterValue<EvaluationType>(Place,
                ParameterName.EvalutionType);
            EvaluationType evalSecondaryCanal = SystemConfigurator.Instance.GetParameterValue<EvaluationType>(Place,
                ParameterName.CeloxSecondaryChannelEvaluationType);
            if (QuikTapCalibrationMode)
            {
                evalPrimaryCanal = EvaluationType.StartToEnd;
                evalSecondaryCanal = EvaluationType.StartToEnd;
            }

            // The primary channel accepts StartToEnd or EndToStart. With any other value the four
            // primary analyzers stay unassigned, and the property assignments below throw.
            switch (evalPrimaryCanal)
            {
                case EvaluationType.StartToEnd:
                    QualityOneSignalAnalyzerPrimaryChannel = new SignalAnalyzerStartEnd();
                    QualityTwoSignalAnalyzerPrimaryChannel = new SignalAnalyzerStartEnd();
                    QualityThreeSignalAnalyzerPrimaryChannel = new SignalAnalyzerStartEnd();
                    QualityFourSignalAnalyzerPrimaryChannel = new SignalAnalyzerStartEnd();
                    break;
                case EvaluationType.EndToStart:
                    QualityOneSignalAnalyzerPrimaryChannel = new SignalAnalyzerEndStart();
                    QualityTwoSignalAnalyzerPrimaryChannel = new SignalAnalyzerEndStart();
                    QualityThreeSignalAnalyzerPrimaryChannel = new SignalAnalyzerEndStart();
                    QualityFourSignalAnalyzerPrimaryChannel = new SignalAnalyzerEndStart();
                    break;
            }
            // The secondary channel also accepts BestArea. That choice builds
            // SignalBestAreaAnalyser instances, which later limit the second-channel delay to
            // QualityOne only.
            switch (evalSecondaryCanal)
            {
                case EvaluationType.StartToEnd:
                    QualityOneSignalAnalyzerSecondaryChannel = new SignalAnalyzerStartEnd();
                    QualityTwoSignalAnalyzerSecondaryChannel = new SignalAnalyzerStartEnd();
                    QualityThreeSignalAnalyzerSecondaryChannel = new SignalAnalyzerStartEnd();
                    QualityFourSignalAnalyzerSecondaryChannel = new SignalAnalyzerStartEnd();
                    break;
                case EvaluationType.EndToStart:
                    QualityOneSignalAnalyzerSecondaryChannel = new SignalAnalyzerEndStart();
                    QualityTwoSignalAnalyzerSecondaryChannel = new SignalAnalyzerEndStart();
                    QualityThreeSignalAnalyzerSecondaryChannel = new SignalAnalyzerEndStart();
                    QualityFourSignalAnalyzerSecondaryChannel = new SignalAnalyzerEndStart();
                    break;
                case EvaluationType.BestArea:
                    QualityOneSignalAnalyzerSecondaryChannel = new SignalBestAreaAnalyser();
                    QualityTwoSignalAnalyzerSecondaryChannel = new SignalBestAreaAnalyser();
                    QualityThreeSignalAnalyzerSecondaryChannel = new SignalBestAreaAnalyser();
                    QualityFourSignalAnalyzerSecondaryChannel = new SignalBestAreaAnalyser();
                    break;
            }

            //Configure analyzers
            EvaluationTypeEntity evalType1, evalType2;
            // Evaluation types, units and the burnout config are all fetched before the analyzers
            // are configured, because every analyzer below reads them.
            Unit unitCh1, unitCh2, unitSeconds;
            AdcGainBurnoutConfig primaryAdcGainBurnoutConfig;
            using (DataManager dm = new DataManager())
            {
                evalType1 = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EvaluationNameFirstChannel), dm);
                evalType2 = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EvaluationNameSecondChannel), dm);

                unitCh1 = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EvaluationUnitFirstChannel), LanguageEnum.ENG, dm);
                unitCh2 = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EvaluationUnitSecondChannel), LanguageEnum.ENG, dm);
                // The thermocouple type parameter is converted to an ADC type to select the
                // burnout config. Its valid-voltage range bounds PrimaryChannelObserver.
                primaryAdcGainBurnoutConfig = SystemConfigurator.Instance.GetAdcGainBurnoutConfigByType(
                    ((ThermoCoupleType)SystemConfigurator.Instance.GetParameterValue<int>(
                        Place, ParameterName.UsedThermocoupleType)).ThermoCoupleTypeToAdcType());
                // This local holds the millisecond unit, not the seconds unit held by the
                // UnitSeconds property. The bath level delay, index detectors and EMF analyzers
                // report with it.
                unitSeconds = Unit.GetUnitByAbbreviation("ms", LanguageEnum.ENG);
            }

            // A new list on every call. Components built from this call share it, while earlier
            // components keep whatever they were given before.
            _displayPositions = new List<int>();
            // Matches on APPLICATION_TYPE_ID. If no detail matches, the list stays empty and
            // GetDisplayPosition returns -1 for every result.
            foreach (var appDetail in SystemConfigurator.Instance.GetCurrentApplicationDetails()[Place].Where(appDetail => appDetail.ApplicationTypeId == APPLICATION_TYPE_ID))
            {
                appDetail.ModelAppDisplay.DisplayValues.ForEach(v => { _displayPositions.Add(v.ID); });
            }

            #region CreateComponents

            // All four primary analyzers share channel 0, evalType1, unitCh1, the sample interval
            // and the CeloxTmp min/max valid range. They differ only in the window parameter names
            // and in EvaluationQuality.
            QualityOneSignalAnalyzerPrimaryChannel.ChannelNumber = 0;
            QualityOneSignalAnalyzerPrimaryChannel.EvaluationType = evalType1;
            QualityOneSignalAnalyzerPrimaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityOneSignalAnalyzerPrimaryChannel.Unit = unitCh1;
            QualityOneSignalAnalyzerPrimaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowHeightFirstChannel);
            QualityOneSignalAnalyzerPrimaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowLenghtFirstChannel);
            QualityOneSignalAnalyzerPrimaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityOne;
            QualityOneSignalAnalyzerPrimaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMinimumTreshold);
            QualityOneSignalAnalyzerPrimaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMaximumTreshold);
            QualityOneSignalAnalyzerPrimaryChannel.DisplayPositions = _displayPositions;
            // Decimals come from the evaluation link of evalType1 for this place and application
            // type. A missing link makes this dereference fail during initialization.
            QualityOneSignalAnalyzerPrimaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityOneSignalAnalyzerPrimaryChannel.EvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals;
            QualityOneSignalAnalyzerPrimaryChannel.InitializeComponent();

            QualityTwoSignalAnalyzerPrimaryChannel.ChannelNumber = 0;
            QualityTwoSignalAnalyzerPrimaryChannel.EvaluationType = evalType1;
            QualityTwoSignalAnalyzerPrimaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityTwoSignalAnalyzerPrimaryChannel.Unit = unitCh1;
            QualityTwoSignalAnalyzerPrimaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowHeightFirstChannelQualityTwo);
            QualityTwoSignalAnalyzerPrimaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowLenghtFirstChannelQualityTwo);
            QualityTwoSignalAnalyzerPrimaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityTwo;
            QualityTwoSignalAnalyzerPrimaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMinimumTreshold);
            QualityTwoSignalAnalyzerPrimaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMaximumTreshold);
            QualityTwoSignalAnalyzerPrimaryChannel.DisplayPositions = _displayPositions;
            QualityTwoSignalAnalyzerPrimaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityTwoSignalAnalyzerPrimaryChannel.EvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals;
            QualityTwoSignalAnalyzerPrimaryChannel.InitializeComponent();

            QualityThreeSignalAnalyzerPrimaryChannel.ChannelNumber = 0;
            QualityThreeSignalAnalyzerPrimaryChannel.EvaluationType = evalType1;
            QualityThreeSignalAnalyzerPrimaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityThreeSignalAnalyzerPrimaryChannel.Unit = unitCh1;
            QualityThreeSignalAnalyzerPrimaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowHeightFirstChannelQualityThree);
            QualityThreeSignalAnalyzerPrimaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowLenghtFirstChannelQualityThree);
            QualityThreeSignalAnalyzerPrimaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityThree;
            QualityThreeSignalAnalyzerPrimaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMinimumTreshold);
            QualityThreeSignalAnalyzerPrimaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMaximumTreshold);
            QualityThreeSignalAnalyzerPrimaryChannel.DisplayPositions = _displayPositions;
            QualityThreeSignalAnalyzerPrimaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityThreeSignalAnalyzerPrimaryChannel.EvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals;
            QualityThreeSignalAnalyzerPrimaryChannel.InitializeComponent();

            QualityFourSignalAnalyzerPrimaryChannel.ChannelNumber = 0;
            QualityFourSignalAnalyzerPrimaryChannel.EvaluationType = evalType1;
            QualityFourSignalAnalyzerPrimaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityFourSignalAnalyzerPrimaryChannel.Unit = unitCh1;
            QualityFourSignalAnalyzerPrimaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowHeightFirstChannelQualityFour);
            QualityFourSignalAnalyzerPrimaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowLenghtFirstChannelQualityFour);
            QualityFourSignalAnalyzerPrimaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityFour;
            QualityFourSignalAnalyzerPrimaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMinimumTreshold);
            QualityFourSignalAnalyzerPrimaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMaximumTreshold);
            QualityFourSignalAnalyzerPrimaryChannel.DisplayPositions = _displayPositions;
            QualityFourSignalAnalyzerPrimaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityFourSignalAnalyzerPrimaryChannel.EvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals;
            QualityFourSignalAnalyzerPrimaryChannel.InitializeComponent();

            // The secondary analyzers use channel 1, evalType2, unitCh2 and the CeloxEmf min/max
            // valid range, with window parameters per quality.
            QualityOneSignalAnalyzerSecondaryChannel.ChannelNumber = 1;
            QualityOneSignalAnalyzerSecondaryChannel.EvaluationType = evalType2;
            QualityOneSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityOneSignalAnalyzerSecondaryChannel.Unit = unitCh2;
            QualityOneSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowHeightSecondChannel);
            QualityOneSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowLenghtSecondChannel);
            QualityOneSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityOne;
            QualityOneSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxEmfMinimumTreshold);
            QualityOneSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxEmfMaximumTreshold);
            QualityOneSignalAnalyzerSecondaryChannel.DisplayPositions = _displayPositions;
            QualityOneSignalAnalyzerSecondaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityOneSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals;
            // EvaluationDelay is set only on a best-area QualityOne analyzer. In BestArea mode the
            // other three qualities are never started by the second-channel delay handler.
            if (QualityOneSignalAnalyzerSecondaryChannel is SignalBestAreaAnalyser)
            {
                ((SignalBestAreaAnalyser)QualityOneSignalAnalyzerSecondaryChannel).EvaluationDelay = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EvaluationDelaySecondChannel);
            }
            QualityOneSignalAnalyzerSecondaryChannel.InitializeComponent();

            QualityTwoSignalAnalyzerSecondaryChannel.ChannelNumber = 1;
            QualityTwoSignalAnalyzerSecondaryChannel.EvaluationType = evalType2;
            QualityTwoSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityTwoSignalAnalyzerSecondaryChannel.Unit = unitCh2;
            QualityTwoSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowHeightSecondChannelQualityTwo);
            QualityTwoSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowLenghtSecondChannelQualityTwo);
            QualityTwoSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityTwo;
            QualityTwoSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxEmfMinimumTreshold);
            QualityTwoSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxEmfMaximumTreshold);
            QualityTwoSignalAnalyzerSecondaryChannel.DisplayPositions = _displayPositions;
            QualityTwoSignalAnalyzerSecondaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityTwoSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals;
            QualityTwoSignalAnalyzerSecondaryChannel.InitializeComponent();

            QualityThreeSignalAnalyzerSecondaryChannel.ChannelNumber = 1;
            QualityThreeSignalAnalyzerSecondaryChannel.EvaluationType = evalType2;
            QualityThreeSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityThreeSignalAnalyzerSecondaryChannel.Unit = unitCh2;
            QualityThreeSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowHeightSecondChannelQualityThree);
            QualityThreeSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowLenghtSecondChannelQualityThree);
            QualityThreeSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityThree;
            QualityThreeSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxEmfMinimumTreshold);
            QualityThreeSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxEmfMaximumTreshold);
            QualityThreeSignalAnalyzerSecondaryChannel.DisplayPositions = _displayPositions;
            QualityThreeSignalAnalyzerSecondaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityThreeSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals;
            QualityThreeSignalAnalyzerSecondaryChannel.InitializeComponent();

            QualityFourSignalAnalyzerSecondaryChannel.ChannelNumber = 1;
            QualityFourSignalAnalyzerSecondaryChannel.EvaluationType = evalType2;
            QualityFourSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityFourSignalAnalyzerSecondaryChannel.Unit = unitCh2;
            QualityFourSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowHeightSecondChannelQualityFour);
            QualityFourSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.WindowLenghtSecondChannelQualityFour);
            QualityFourSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityFour;
            QualityFourSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxEmfMinimumTreshold);
            QualityFourSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxEmfMaximumTreshold);
            QualityFourSignalAnalyzerSecondaryChannel.DisplayPositions = _displayPositions;
            QualityFourSignalAnalyzerSecondaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityFourSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals;
            QualityFourSignalAnalyzerSecondaryChannel.InitializeComponent();

            // With SCConfAppEnableSecondaryChannelMinMax true, the maximum is EmfStartThreshold
            // and the minimum is Int32.MinValue + 1. With the flag false, the maximum is
            // Int32.MaxValue - 1 and the minimum is EmfStartThreshold. Either way, the configured
            // threshold is the only bound within normal range. The same flag selects negative
            // burnout for channel 1 in SetApplicationAdc.
            StartDetectorSecondaryChannel = new UsaStartDetector
            {
                MaximumTreshold = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.SCConfAppEnableSecondaryChannelMinMax)
                ? SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EmfStartThreshold)
                : Int32.MaxValue - 1,
                MinimumTreshold = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.SCConfAppEnableSecondaryChannelMinMax)
                ? Int32.MinValue + 1
                : SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EmfStartThreshold),
                ChannelNumber = 1,
                StartDebounce = SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.CeloxEmfStartDebounce),
                FireOnEnd = true
            };
            StartDetectorSecondaryChannel.InitializeComponent();

            // Unlike the two start detectors, it has a debounce of one sample and no FireOnEnd. It
            // uses the EMF min/max thresholds that also bound the secondary analyzers.
            EmfEvaluationDetectorSecondaryChannel = new UsaStartDetector
            {
                ChannelNumber = 1,
                MaximumTreshold = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxEmfMaximumTreshold),
                MinimumTreshold = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxEmfMinimumTreshold),
                StartDebounce = 1
            };
            EmfEvaluationDetectorSecondaryChannel.InitializeComponent();

            // Formulas come from the CeloxApplicationFormulaId parameter. GetApplicationInfo reads
            // the same formula set again when it builds the result lists.
            Calculator = new PostCalculator
            {
                Formulas = SystemConfigurator.Instance.GetFormulas(SystemConfigurator.Instance.GetParameterValue
                <int>(Place, ParameterName.CeloxApplicationFormulaId), Place),
                DisplayPositions = _displayPositions,
                Place = Place
            };
            // PostCalculator is set up through Initialize rather than InitializeComponent.
            Calculator.Initialize();

            Indexer = new SampleIndexer
            {
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval)
            };
            Indexer.InitializeComponent();

            // SecondaryChannelTime is copied here; ValidateParameters rejects NaN.
            SecondaryChannelWaitTimer = new SampleTimer
            {
                NumberOfSeconds = SecondaryChannelTime,
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval)
            };
            SecondaryChannelWaitTimer.InitializeComponent();

            // The EMF evaluation period shares the global sample interval with all other timers,
            // so every timer counts in samples of the same length.
            EmfEvaluationTimer = new SampleTimer
            {
                NumberOfSeconds = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EmfSignalEvalutionToDiscardEmfForTempProbes),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval)
            };
            EmfEvaluationTimer.InitializeComponent();

            // Uses MaxTemperatureMeasurementTime, not MaxCeloxMeasurementTime, as its length.
            MaxMeasurementTimer = new SampleTimer
            {
                NumberOfSeconds = MaxTemperatureMeasurementTime,
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval)
            };
            MaxMeasurementTimer.InitializeComponent();

            // Both analyzer delays come from parameters. EvaluationDelaySecondChannel is also the
            // best-area analyzer's own EvaluationDelay.
            SignalAnalyzerFirstChannelDelay = new SampleTimer
            {
                NumberOfSeconds = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EvaluationDelayFirstChannel),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval)
            };
            SignalAnalyzerFirstChannelDelay.InitializeComponent();

            SignalAnalyzerSecondChannelDelay = new SampleTimer
            {
                NumberOfSeconds = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EvaluationDelaySecondChannel),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval)
            };
            SignalAnalyzerSecondChannelDelay.InitializeComponent();

            // Its state changes are handled in InitializeComponentEventCoupling, where only NoCJC
            // acts.
            CjcStateMonitor = new TempSampleStateMonitor { ChannelNumber = 0 };
            CjcStateMonitor.InitializeComponent();

            // DetectDebounce is given in the same time base as SampleInterval. The valid voltage
            // range comes from the burnout config chosen by thermocouple type.
            PrimaryChannelObserver = new VoltageBasedChannelObserver
            {
                ChannelNumber = 0,
                DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxFirstChannelObserverDebounce),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval),
                MaximumValidVoltage = primaryAdcGainBurnoutConfig.MaxValidVoltage,
                MinimumValidVoltage = primaryAdcGainBurnoutConfig.MinValidVoltage
            };
            PrimaryChannelObserver.InitializeComponent();

            //Checkmate detector //SB-126
            if(CeloxPresetMode == QuikTapPresetMode)
            {
                // In the QuikTap preset, both detector classes are built without properties here.
                // The existing remark says only the ramp-up behaviour matters in calibration.
                if (QuikTapCalibrationMode)
                {
                    PrimaryChannelCheckmateDetector = new Components.QuikTapCalibrationCheckmateDetector();//The threshold could be any value, because we only use the "ramp up" feature of the checkmateDetector                    
                }
                else
                {
                    PrimaryChannelCheckmateDetector = new Components.QuikTapMeasurementCheckmateDetector();
                }
            }
            else
            {
                // Every preset other than QuikTap uses a configured CheckmateMeasurementDetector
                // on channel 0. Its debounce is the primary start debounce.
                PrimaryChannelCheckmateDetector = new CheckmateMeasurementDetector()
                {
                    ChannelNumber = 0,
                    CheckmateThreshold = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CheckmateDetectionTempThreshold),
                    NumberOfSeconds = SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.CheckmateDetectionTimeperiod),
                    SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval),
                    NumberOfSamplesDebounce = SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.CeloxTmpStartDebounce)
                };
            }
            // Called through ICheckmateMeasurementDetector, so it works for whichever of the three
            // classes was chosen.
            PrimaryChannelCheckmateDetector.InitializeComponent();

            //HotMetalMeasurementTimeAnalyzer //SB-176
            SignalAnalyzerStartEnd tempFrozenTimeAnalyzer = new SignalAnalyzerStartEnd
            {
                ChannelNumber = 0,
                EvaluationType = evalType1,
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval),
                Unit = unitCh1,
                WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.ProportionalTimeBasedWindowHeight),
                WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.ProportionalTimeBasedWindowLength),
                EvaluationQuality = EvaluatedResultQuality.QualityOne,
                MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMinimumTreshold),
                MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxTmpMaximumTreshold),
                DisplayPositions = _displayPositions,
                NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityOneSignalAnalyzerPrimaryChannel.EvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals
            };

            // It is always a StartToEnd analyzer, whatever evaluation type is configured. Its
            // decimals come from the QualityOne primary analyzer's type, which is evalType1.
            HotMetalMeasurementTimeAnalyzer = tempFrozenTimeAnalyzer;
            HotMetalMeasurementTimeAnalyzer.InitializeComponent();

            //Bath Level detector SB-178
            var lancePositionEvalType = EvaluationTypeEntity.SelectByName("BlLp");
            var lancePositionUnit = Unit.GetUnitByAbbreviation("Pos", LanguageEnum.ENG);
            // Place1 reads .Place1LancePositions; every other place, including Simulation, reads
            // .Place2LancePositions.
            LanceInputDetector = new LanceInputDetector
            {
                LanceInputBufferVariableName = Place == Places.Place1 ? ".Place1LancePositions" : ".Place2LancePositions",
                EvaluationType = lancePositionEvalType, //BlLp
                Unit = lancePositionUnit, //Position
                DisplayPositions = _displayPositions,
                NumberOfDecimals = EvaluationLink.GetEvaluationLink(lancePositionEvalType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals,
                ChannelNumber = 0
            };
            LanceInputDetector.InitializeComponent();

            var bathLevelTimeStampEvalType = EvaluationTypeEntity.SelectByName("Bl_DL");
            // NumberOfDecimals is fixed at 0 rather than taken from an evaluation link.
            BathLevelDelayDetector = new TimeDelayDetector()
            {
                EvaluationType = bathLevelTimeStampEvalType, //Bl_DL
                Unit = unitSeconds, //milliseconds
                DisplayPositions = _displayPositions,
                NumberOfDecimals = 0, //ms Integer only
                ChannelNumber = 0
            };
            BathLevelDelayDetector.InitializeComponent();

            var sampleIndexEvalType = EvaluationTypeEntity.SelectByName("BLTS");
            // Gets a snapshot array of display positions and draws its result on the graph. It
            // uses the millisecond unit held by the local unitSeconds.
            BathLevelSampleIndexDetector = new DelayedSampleIndexDetector("BathLevel_Tmp")
            {
                ChannelNumber = 0,
                EvaluationType = sampleIndexEvalType, //BLTS
                DisplayPositions = _displayPositions.ToArray(),
                NumberOfDecimals = EvaluationLink.GetEvaluationLink(sampleIndexEvalType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals, //ms Integer
                DrawOnGraph = true,
                Unit = unitSeconds
            };

            // The logging time is read from SCConfAppBathLevelEmfLoggingTime each time
            // InitializeComponents runs.
            EmfBathLevelLogTimer = new SampleTimer()
            {
                NumberOfSeconds = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SCConfAppBathLevelEmfLoggingTime),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval),
            };
            EmfBathLevelLogTimer.InitializeComponent();

            //EMF Detection
            var lancePositionLineEvalType = EvaluationTypeEntity.SelectByName("BLpBH");
            // Same Pos unit as the lance position detector, looked up a second time.
            var lancePositionLineUnit = Unit.GetUnitByAbbreviation("Pos", LanguageEnum.ENG);

            var emfRealtimeSampleIndexEvalType = EvaluationTypeEntity.SelectByName("BL_RT");
            // The real-time index result is not drawn on the graph, unlike the two post-calculated
            // index results.
            BathLevelEmfSampleIndexDetectorRealTime = new SampleIndexDetector("BathLevel_EMF_RealTime")
            {
                ChannelNumber = 1,
                EvaluationType = emfRealtimeSampleIndexEvalType, //BL_RT
                DisplayPositions = _displayPositions.ToArray(),
                NumberOfDecimals = EvaluationLink.GetEvaluationLink(emfRealtimeSampleIndexEvalType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals, //ms Integer                
                DrawOnGraph = false,
                Unit = unitSeconds
            };
            BathLevelEmfSampleIndexDetectorRealTime.InitializeComponent();

            var emfSampleIndexEvalType = EvaluationTypeEntity.SelectByName("BLpBHt");
            // The quality-one and quality-two index detectors share BLpBHt and the same decimals.
            // They differ in the detector name, Quality, and how their results are handled.
            BathLevelEmfSampleIndexDetectorQualityOne = new SampleIndexDetector("BathLevel_EMF_PostCalc")
            {
                ChannelNumber = 1,
                EvaluationType = emfSampleIndexEvalType, //BLpBHt
                DisplayPositions = _displayPositions.ToArray(),
                NumberOfDecimals = EvaluationLink.GetEvaluationLink(emfSampleIndexEvalType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals, //ms Integer                
                DrawOnGraph = true,
                Quality = EvaluatedResultQuality.QualityOne,
                Unit = unitSeconds
            };
            BathLevelEmfSampleIndexDetectorQualityOne.InitializeComponent();

            BathLevelEmfSampleIndexDetectorQualityTwo = new SampleIndexDetector("BathLevel_EMF_EMF-ONLY")
            {
                ChannelNumber = 1,
                EvaluationType = emfSampleIndexEvalType, //BLpBHt
                DisplayPositions = _displayPositions.ToArray(),
                NumberOfDecimals = EvaluationLink.GetEvaluationLink(emfSampleIndexEvalType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals, //ms Integer                
                DrawOnGraph = true,
                Quality = EvaluatedResultQuality.QualityTwo,
                Unit = unitSeconds
            };
            BathLevelEmfSampleIndexDetectorQualityTwo.InitializeComponent();

            // Only Place is given. It is added to the component chain like the others.
            BathLevelEmf250HzSampleRecorder = new BathLevelEmf250HzSampleRecorder
            {
                Place = Place
            };
            BathLevelEmf250HzSampleRecorder.InitializeComponent();

            // Both EMF lance detectors run on channel 1 with BLpBH, unlike the channel-0 BlLp
            // detector. They differ only in Quality.
            BathLevelEmfLanceInputDetectorQualityOne = new LanceInputDetector
            {
                LanceInputBufferVariableName = Place == Places.Place1 ? ".Place1LancePositions" : ".Place2LancePositions",
                EvaluationType = lancePositionLineEvalType, //BLpBH
                Quality = EvaluatedResultQuality.QualityOne,
                Unit = lancePositionLineUnit, //Position Line
                DisplayPositions = _displayPositions,
                NumberOfDecimals = EvaluationLink.GetEvaluationLink(lancePositionLineEvalType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals,
                ChannelNumber = 1
            };
            BathLevelEmfLanceInputDetectorQualityOne.InitializeComponent();

            BathLevelEmfLanceInputDetectorQualityTwo = new LanceInputDetector
            {
                LanceInputBufferVariableName = Place == Places.Place1 ? ".Place1LancePositions" : ".Place2LancePositions",
                EvaluationType = lancePositionLineEvalType, //BLpBH
                Quality = EvaluatedResultQuality.QualityTwo,
                Unit = lancePositionLineUnit, //Position Line
                DisplayPositions = _displayPositions,
                NumberOfDecimals = EvaluationLink.GetEvaluationLink(lancePositionLineEvalType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals,
                ChannelNumber = 1
            };
            BathLevelEmfLanceInputDetectorQualityTwo.InitializeComponent();

            // No NumberOfSeconds is set for these two timers in this method.
            BathLevelEmfStartDelayTimer = new SampleTimer()
            {
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval)
            };

            BathLevelEmfActiveTimer = new SampleTimer()
            {
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval)
            };

            //This is the 'normal' evaluation from the analyzer
            var emfJumpEvaluationType = EvaluationTypeEntity.SelectByName("BLpBJ");
            // Looked up once and reused for the quality-one analyzer and for
            // BathLevelEmfJumpNoEval. The quality-two analyzer repeats the same lookup.
            var emfJumpEvaluationTypeNumberOfDecimals = EvaluationLink.GetEvaluationLink(emfJumpEvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals;
            // Detector lengths and sample offsets are configured in another sample rate and
            // converted with RecalculateTo50HzSamples. Both rise thresholds are used as
            // configured.
            BathLevelEmfAnalyzerQualityOne = new BathLevelEmfAnalyzer()
            {
                EmfChannelNumber = 1,
                EvaluationTypeRealTime = emfRealtimeSampleIndexEvalType, //BL_RT
                EvaluationTypePostCalc = emfSampleIndexEvalType, //BLpBHt
                EvaluationTypeEmfJump = emfJumpEvaluationType, //BLpBJ
                DisplayPositions = _displayPositions.ToArray(),
                PostCalcNumberOfDecimals = EvaluationLink.GetEvaluationLink(emfSampleIndexEvalType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals, //ms Integer
                EmfJumpNumberOfDecimals = emfJumpEvaluationTypeNumberOfDecimals,
                Unit = unitSeconds,
                UnitChannel2 = unitCh2,
                Quality = EvaluatedResultQuality.QualityOne,
                Detector = new BathLevelEmfWirelessQuality1Detector()
                {
                    TmpChannelNumber = 0,
                    TmpFilterLength =
                    SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.BathLevelEmf_FilterLengthTmp)
                        .RecalculateTo50HzSamples(),
                    TmpRiseThreshold = SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.BathLevelEmf_RiseDetectionTmp_Threshold),
                    TmpPreviousSampleOffset =
                    SystemConfigurator.Instance.GetParameterValue<int>(Place,
                        ParameterName.BathlevelEmf_RiseDetectionTmp_NrOfSamples).RecalculateTo50HzSamples(),
                    EmfFilterLength =
                    SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.BathLevelEmf_FilterLengthEmf)
                        .RecalculateTo50HzSamples(),
                    EmfPreviousSampleOffset =
                    SystemConfigurator.Instance.GetParameterValue<int>(Place,
                        ParameterName.BathlevelEmf_RiseDetectionEmf_NrOfSamples).RecalculateTo50HzSamples(),
                    EmfChannelNumber = 1,
                    EmfRiseThreshold = SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.BathLevelEmf_RiseDetectionEmf_Threshold),
                    MaxSamplesBetweenTriggerPoints =
                    SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.BathLevelEmf_MaxSamplesBetweenEvaluations).RecalculateTo50HzSamples()
                }
            };
            BathLevelEmfAnalyzerQualityOne.InitializeComponent();

            // BeginIndex, EndIndex, Timestamp and the window fields are set to -1.
            BathLevelEmfJumpNoEval = new Cynerix.MultilabGlobal.Service.General.Result.EvaluatedResult
            {
                Name = emfJumpEvaluationType.Name,
                DisplayName = emfJumpEvaluationType.Description,
                Unit = unitCh2,
                Timestamp = -1,
                WindowHeight = -1,
                WindowLength = -1,
                Value = 0d, //Threshold
                ChannelNumber = 1,
                EndIndex = -1,
                BeginIndex = -1,
                Quality = EvaluatedResultQuality.Undefined,
                State = ResultState.NoCalculation, //No Eval
                EvaluationType = emfJumpEvaluationType,
                NumberOfDecimals = emfJumpEvaluationTypeNumberOfDecimals,
                DrawOnGraph = false
            };
            // The position is the index of the BLpBJ type ID in _displayPositions. For example,
            // with positions [12, 40, 7] and ID 7 it is 2; with an absent ID it is -1.
            BathLevelEmfJumpNoEval.DisplayPosition = GetDisplayPosition(BathLevelEmfJumpNoEval);

            // Only the EMF channel is configured for the quality-two detector: offset 1 and the
            // EMF-only detection threshold.
            BathLevelEmfAnalyzerQualityTwo = new BathLevelEmfAnalyzer()
            {
                EmfChannelNumber = 1,
                EvaluationTypeRealTime = emfRealtimeSampleIndexEvalType, //BL_RT
                EvaluationTypePostCalc = emfSampleIndexEvalType, //BLpBHt
                EvaluationTypeEmfJump = emfJumpEvaluationType,
                DisplayPositions = _displayPositions.ToArray(),
                PostCalcNumberOfDecimals = EvaluationLink.GetEvaluationLink(emfSampleIndexEvalType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals, //ms Integer
                EmfJumpNumberOfDecimals = EvaluationLink.GetEvaluationLink(emfJumpEvaluationType.EvaluationTypeId, Place, APPLICATION_TYPE_ID).NumberOfDecimals,
                Unit = unitSeconds,
                UnitChannel2 = unitCh2,
                Quality = EvaluatedResultQuality.QualityTwo,
                Detector = new BathLevelEmfWirelessQuality2Detector()
                {
                    EmfPreviousSampleOffset = 1,
                    EmfChannelNumber = 1,
                    EmfRiseThreshold = SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.BathLevelEmf_EmfOnlyDetectionThreshold)
                }
            };
            BathLevelEmfAnalyzerQualityTwo.InitializeComponent();

            // Observer results use the seconds unit, not the millisecond unit used by the bath
            // level detectors.
            var temperatureObserverUnit = Unit.GetUnitByAbbreviation("s", LanguageEnum.ENG);
            // The temperature mode is read once and given to all five observers, so a later mode
            // change needs a new InitializeComponents.
            var temperatureModeEnum = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId;
            // The targets are fixed Celsius values, and the observers get the current temperature
            // mode alongside them.
            TemperatureObserver400 = new TemperatureObserver()
            {
                ChannelNumber = 0,
                TargetTemperatureCelcius = 400.0,
                Unit = temperatureObserverUnit,
                TemperatureMode = temperatureModeEnum,
                DisplayPositions = _displayPositions,
                EvaluationType = EvaluationTypeEntity.SelectByName("T4")
            };
            TemperatureObserver400.InitializeComponent();

            TemperatureObserver800 = new TemperatureObserver()
            {
                ChannelNumber = 0,
                TargetTemperatureCelcius = 800.0,
                Unit = temperatureObserverUnit,
                TemperatureMode = temperatureModeEnum,
                DisplayPositions = _displayPositions,
                EvaluationType = EvaluationTypeEntity.SelectByName("T8")
            };
            TemperatureObserver800.InitializeComponent();

            TemperatureObserver1200 = new TemperatureObserver()
            {
                ChannelNumber = 0,
                TargetTemperatureCelcius = 1200.0,
                Unit = temperatureObserverUnit,
                TemperatureMode = temperatureModeEnum,
                DisplayPositions = _displayPositions,
                EvaluationType = EvaluationTypeEntity.SelectByName("T12")
            };
            TemperatureObserver1200.InitializeComponent();

            TemperatureObserver1400 = new TemperatureObserver()
            {
                ChannelNumber = 0,
                TargetTemperatureCelcius = 1400.0,
                Unit = temperatureObserverUnit,
                TemperatureMode = temperatureModeEnum,
                DisplayPositions = _displayPositions,
                EvaluationType = EvaluationTypeEntity.SelectByName("T14")
            };
            TemperatureObserver1400.InitializeComponent();

            TemperatureObserver1500 = new TemperatureObserver()
            {
                ChannelNumber = 0,
                TargetTemperatureCelcius = 1500.0,
                Unit = temperatureObserverUnit,
                TemperatureMode = temperatureModeEnum,
                DisplayPositions = _displayPositions,
                EvaluationType = EvaluationTypeEntity.SelectByName("T15")
            };
            TemperatureObserver1500.InitializeComponent();

            var unitNoneRow = Unit.GetUnitByAbbreviation("", LanguageEnum.ENG);
            QuikTapMetadataResolver = new QuikTapMetadataResolver()
            {
                DisplayPositions = _displayPositions,
                EvaluationTypeRowNr = EvaluationTypeEntity.SelectByName("RowNr"),
                EvaluationTypeRowCounter = EvaluationTypeEntity.SelectByName("RowCou"),
                EvaluationTypeNrOfDrops = EvaluationTypeEntity.SelectByName("NrOfDr"),
                Unit = unitNoneRow
            };
            //No InitializeComponent(). This component is not attached to an EventHandler in this class


            QuikTapSecondaryChannelDelayTimerForStopThresholdDetector = new SampleTimer()
            {
                NumberOfSeconds = 0.5, //Safety timeout: If QuikTap calibration is still running after 0.5 sec, stop it with a safety timeout
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval)
            };
            QuikTapSecondaryChannelDelayTimerForStopThresholdDetector.InitializeComponent();

            // Both values are fixed here except the threshold.
            QuikTapSecondaryChannelStopDetector = new QuikTapSecondaryChannelStopDetector()
                {
                    NumberOfSamples = 3, //Wait for 3 consecutive samples during QuikTap calibration
                    Threshold = SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.QuiKTapEmfStopThreshold)
                };
            QuikTapSecondaryChannelStopDetector.InitializeComponent();

            #endregion

            // Wiring must follow construction because handlers subscribe to the instances just
            // built. State is then reset to ReadyToMeasureState, which DataAcquisitionStopped,
            // NewSetActivating and VerifyGreenLampState check for.
            InitializeComponentEventCoupling();
            State = new ReadyToMeasureState(this);
            // Simulation keeps its cached set IDs; every real place rereads them.
            if (Place != Places.Simulation)
            {
                //Reread the cached values from the EEPROM in the measurement data because they could have changed because
                //of switching measurement places
                MeasurementData.UsedParamSetId = SystemConfigurator.Instance.GetCurrentParamSetId(Place);
                MeasurementData.UsedPlaceConfigSetId = SystemConfigurator.Instance.GetCurrentPlaceConfigSetId(Place);
            }
        }

        /// <summary>
        /// Passes the listed components to PrepareComponentChain, then subscribes the handlers that
        /// turn component events into state transitions and result distribution. Most handlers
        /// first deactivate the component that fired, so each activation yields one action.
        /// </summary>
        private void InitializeComponentEventCoupling()
        {
            // Covers both channels, the bath level and EMF components, the temperature observers
            // and the QuikTap timer and stop detector, in the order given.
            PrepareComponentChain(new IComponentBase[] {StartDetectorPrimaryChannel, PrimaryChannelCheckmateDetector,
                EmfEvaluationDetectorSecondaryChannel, EmfEvaluationTimer, StartDetectorSecondaryChannel,
                SignalAnalyzerFirstChannelDelay, SignalAnalyzerSecondChannelDelay, Indexer, Recorder,
                SecondaryChannelWaitTimer, MaxMeasurementTimer, Propagator, CjcStateMonitor, PrimaryChannelObserver,
                HotMetalMeasurementTimeAnalyzer, QualityOneSignalAnalyzerPrimaryChannel, QualityTwoSignalAnalyzerPrimaryChannel,
                QualityThreeSignalAnalyzerPrimaryChannel, QualityFourSignalAnalyzerPrimaryChannel, QualityOneSignalAnalyzerSecondaryChannel,
                QualityTwoSignalAnalyzerSecondaryChannel,
                QualityThreeSignalAnalyzerSecondaryChannel, QualityFourSignalAnalyzerSecondaryChannel, LanceInputDetector,
                BathLevelDelayDetector, BathLevelEmfStartDelayTimer, BathLevelEmfActiveTimer, EmfBathLevelLogTimer,
                BathLevelEmfAnalyzerQualityOne, BathLevelEmfAnalyzerQualityTwo, BathLevelEmfLanceInputDetectorQualityOne,
                BathLevelEmfLanceInputDetectorQualityTwo, BathLevelEmfSampleIndexDetectorRealTime, BathLevelEmfSampleIndexDetectorQualityOne, BathLevelEmfSampleIndexDetectorQualityTwo,
                BathLevelEmf250HzSampleRecorder,
                TemperatureObserver400, TemperatureObserver800, TemperatureObserver1200, TemperatureObserver1400, TemperatureObserver1500,
                QuikTapSecondaryChannelDelayTimerForStopThresholdDetector, QuikTapSecondaryChannelStopDetector
            });

            // Deactivates itself before anything else, so repeated starts are ignored. In the
            // QuikTap preset it also starts the first-channel delay and the secondary wait timer;
            // in other presets this handler starts neither.
            StartDetectorPrimaryChannel.StartDetected += (startDetected) =>
            {
                StartDetectorPrimaryChannel.Deactivate();
                if(CeloxPresetMode == QuikTapPresetMode)
                {
                    SignalAnalyzerFirstChannelDelay.Activate();
                    SecondaryChannelWaitTimer.Activate();
                }    
                State = State.StartDetectedPrimaryChannel();
            };

            // Fires on any sample-state change, but only NoCJC acts. The observer and the monitor
            // are both deactivated before the CjcFailure transition.
            CjcStateMonitor.TempSampleStateChanged += (sender, state) =>
            {
                if (CjcStateMonitor.SampleState == TmpSampleState.NoCJC)
                {
                    PrimaryChannelObserver.Deactivate();
                    CjcStateMonitor.Deactivate();
                    State = State.CjcFailure();
                }
            };

            // One-shot: deactivated before the transition.
            SecondaryChannelWaitTimer.SampleTimerElapsed += () =>
            {
                SecondaryChannelWaitTimer.Deactivate();
                State = State.SecondaryChannelTimerExpired();
            };

            // In the QuikTap preset, a true start also starts the 0.5 s safety timer and the
            // second-channel analyzer delay, before State moves through
            // StartDetectedSecondaryChannel.
            StartDetectorSecondaryChannel.StartDetected += (startDetected) =>
            {
                if (startDetected)
                {
                    StartDetectorSecondaryChannel.Deactivate();
                    if(CeloxPresetMode == QuikTapPresetMode)
                    {
                        QuikTapSecondaryChannelDelayTimerForStopThresholdDetector.Activate();
                        SignalAnalyzerSecondChannelDelay.Activate();
                    }    
                    State = State.StartDetectedSecondaryChannel();
                }
            };

            // MeasurementIsDone goes to all eight analyzers, including any that were never
            // started. Then all eight are deactivated, and only then does State move through
            // MaximumMeasurementTimerExpired.
            MaxMeasurementTimer.SampleTimerElapsed += () =>
            {
                MaxMeasurementTimer.Deactivate();

                QualityFourSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                QualityFourSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                QualityOneSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                QualityOneSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                QualityThreeSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                QualityThreeSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                QualityTwoSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                QualityTwoSignalAnalyzerSecondaryChannel.MeasurementIsDone();

                QualityFourSignalAnalyzerPrimaryChannel.Deactivate();
                QualityFourSignalAnalyzerSecondaryChannel.Deactivate();
                QualityOneSignalAnalyzerPrimaryChannel.Deactivate();
                QualityOneSignalAnalyzerSecondaryChannel.Deactivate();
                QualityThreeSignalAnalyzerPrimaryChannel.Deactivate();
                QualityThreeSignalAnalyzerSecondaryChannel.Deactivate();
                QualityTwoSignalAnalyzerPrimaryChannel.Deactivate();
                QualityTwoSignalAnalyzerSecondaryChannel.Deactivate();

                State = State.MaximumMeasurementTimerExpired();
            };

            // All four qualities per channel share one handler, which filters by the result's
            // quality.
            QualityOneSignalAnalyzerPrimaryChannel.EvaluationFound += PrimaryChannelEvaluationFound;
            QualityTwoSignalAnalyzerPrimaryChannel.EvaluationFound += PrimaryChannelEvaluationFound;
            QualityThreeSignalAnalyzerPrimaryChannel.EvaluationFound += PrimaryChannelEvaluationFound;
            QualityFourSignalAnalyzerPrimaryChannel.EvaluationFound += PrimaryChannelEvaluationFound;

            QualityOneSignalAnalyzerSecondaryChannel.EvaluationFound += SecondaryChannelEvaluationFound;
            QualityTwoSignalAnalyzerSecondaryChannel.EvaluationFound += SecondaryChannelEvaluationFound;
            QualityThreeSignalAnalyzerSecondaryChannel.EvaluationFound += SecondaryChannelEvaluationFound;
            QualityFourSignalAnalyzerSecondaryChannel.EvaluationFound += SecondaryChannelEvaluationFound;

            // The delay is one-shot. Only QualityOne starts unconditionally.
            SignalAnalyzerFirstChannelDelay.SampleTimerElapsed += () =>
            {
                SignalAnalyzerFirstChannelDelay.Deactivate();
                QualityOneSignalAnalyzerPrimaryChannel.Activate();
                // CeloxCurveGradingEnabled is read when the delay elapses, not at initialization.
                // A change before that moment still takes effect. With the flag off, only Quality1
                // runs.
                if(SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.CeloxCurveGradingEnabled))
                {
                    QualityTwoSignalAnalyzerPrimaryChannel.Activate();
                    QualityThreeSignalAnalyzerPrimaryChannel.Activate();
                    QualityFourSignalAnalyzerPrimaryChannel.Activate();
                }
            };

            // The curve-grading flag is read at run time here too. A best-area QualityOne analyzer
            // also keeps the other three idle: for example, grading on with BestArea still runs
            // only QualityOne.
            SignalAnalyzerSecondChannelDelay.SampleTimerElapsed += () =>
            {
                SignalAnalyzerSecondChannelDelay.Deactivate();
                QualityOneSignalAnalyzerSecondaryChannel.Activate();
                if(SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.CeloxCurveGradingEnabled) && !(QualityOneSignalAnalyzerSecondaryChannel is SignalBestAreaAnalyser))
                {
                    QualityTwoSignalAnalyzerSecondaryChannel.Activate();
                    QualityThreeSignalAnalyzerSecondaryChannel.Activate();
                    QualityFourSignalAnalyzerSecondaryChannel.Activate();
                }
            };

            // The named handler deactivates the observer and CJC monitor and then moves to the
            // wire-break state.
            PrimaryChannelObserver.ChannelOpen += _primaryChannelObserver_ChannelOpen;
            // On true, the heat number becomes CheckmateHeatNumberIdentifier, the measurement is
            // flagged, and a checkmate operation is sent with that heat number. The detector is
            // then deactivated. A false argument does nothing.
            PrimaryChannelCheckmateDetector.CheckmateMeasurementDetected += (checkmateDetected) =>
             {
                 if (checkmateDetected)
                 {
                     MeasurementData.HeatNumber = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.CheckmateHeatNumberIdentifier);
                     MeasurementData.IsCheckmateMeasurement = true;

                     MlgClientManager.Instance.Execute(new MlgOperationArgumentCheckmate(Place)
                     {
                         HeatNumber = MeasurementData.HeatNumber
                     });
                     PrimaryChannelCheckmateDetector.Deactivate();

                 }
             };

            // Post-buffer completion is the recorder's only handled event; it moves State through
            // PostbufferingFinished.
            Recorder.MeasurementEnd += () => {
                State = State.PostbufferingFinished();
            };

            // Starts the active timer and the three EMF index detectors together.
            // StartBathLevelEmfDetection is called without assigning its result, so State keeps
            // the same object.
            BathLevelEmfStartDelayTimer.SampleTimerElapsed += () =>
            {
                BathLevelEmfStartDelayTimer.Deactivate();
                BathLevelEmfActiveTimer.Activate();
                BathLevelEmfSampleIndexDetectorRealTime.Activate();
                BathLevelEmfSampleIndexDetectorQualityOne.Activate();
                BathLevelEmfSampleIndexDetectorQualityTwo.Activate();

                State.StartBathLevelEmfDetection();
            };

            // BathLevelEmfDetectionFinished is also called without assignment, so it only notifies
            // the current state.
            BathLevelEmfActiveTimer.SampleTimerElapsed += () =>
            {
                BathLevelEmfActiveTimer.Deactivate();

                State.BathLevelEmfDetectionFinished();
            };

            // One-shot: deactivated before the EmfBathLevelLogFinished transition.
            EmfBathLevelLogTimer.SampleTimerElapsed += () =>
            {
                EmfBathLevelLogTimer.Deactivate();

                State = State.EmfBathLevelLogFinished();
            };

            // The real-time index result is recorded on channel 1, collected and sent, but does
            // not reach State.
            BathLevelEmfSampleIndexDetectorRealTime.EvaluationFound += (sender, evaluation) =>
            {
                BathLevelEmfSampleIndexDetectorRealTime.Deactivate();

                Recorder.AddEvaluatedResultToChannel(1, evaluation);
                Calculator.EvaluatedResults.Add(evaluation);
                Propagator.SendEvaluatedResult(evaluation);
            };

            // The quality-one index result goes to State through SetBathLevelEmfResult, without
            // reassigning State, and is also recorded, collected and sent.
            BathLevelEmfSampleIndexDetectorQualityOne.EvaluationFound += (sender, evaluation) =>
            {
                BathLevelEmfSampleIndexDetectorQualityOne.Deactivate();

                State.SetBathLevelEmfResult(evaluation);
                Recorder.AddEvaluatedResultToChannel(1, evaluation);
                Calculator.EvaluatedResults.Add(evaluation);
                Propagator.SendEvaluatedResult(evaluation);
            };

            // The quality-two index result only reaches State; it is not recorded, collected or
            // sent.
            BathLevelEmfSampleIndexDetectorQualityTwo.EvaluationFound += (sender, evaluation) =>
            {
                BathLevelEmfSampleIndexDetectorQualityTwo.Deactivate();

                State.SetBathLevelEmfResult(evaluation);
            };

            // State moves through EmfEvaluationTimerExpired on each elapse.
            EmfEvaluationTimer.SampleTimerElapsed += () =>
            {
                State = State.EmfEvaluationTimerExpired();
            };

            // A false argument is ignored; a true one moves State through InvalidEmfStartDetected.
            EmfEvaluationDetectorSecondaryChannel.StartDetected += (startDetected) =>
            {
                if (startDetected)
                {
                    State = State.InvalidEmfStartDetected();
                }
            };

            // Routes hot-metal results through a named handler straight to the current state.
            HotMetalMeasurementTimeAnalyzer.EvaluationFound += HotMetalMeasurementTimeAnalyzer_EvaluationFound;

            // Not deactivated here, so every LancePositionFound is handled. Results are always
            // recorded on channel 0 and collected; propagation waits for PreBufferDataSent.
            LanceInputDetector.LancePositionFound += (result) =>
            {
                Recorder.AddEvaluatedResultToChannel(0, result);
                Calculator.EvaluatedResults.Add(result);
                if (PreBufferDataSent)
                {
                    Propagator.SendEvaluatedResult(result);
                }
            };


            // One-shot: the delay result is recorded on channel 0, sent and collected once per
            // activation.
            BathLevelDelayDetector.TimeDelayFound += (result) =>
            {
                BathLevelDelayDetector.Deactivate();

                Recorder.AddEvaluatedResultToChannel(0, result);
                Propagator.SendEvaluatedResult(result);
                Calculator.EvaluatedResults.Add(result);

            };

            // Not deactivated here, so each reported index result is recorded, sent and collected.
            BathLevelSampleIndexDetector.EvaluationFound += (sender, evaluation) =>
            {
                Recorder.AddEvaluatedResultToChannel(0, evaluation);
                Propagator.SendEvaluatedResult(evaluation);
                Calculator.EvaluatedResults.Add(evaluation);
            };

            // Quality-one lance positions are logged, then recorded on channel 1, sent and
            // collected.
            BathLevelEmfLanceInputDetectorQualityOne.LancePositionFound += (result) =>
            {
                MlgLogger.Instance.WriteLogEntryAssync($"EMF Quality 1 LanceInput detected: {result.Value}", CategorySource.Service,
                 TraceEventType.Information, PriorityFilter.BathLevelEmf);

                Recorder.AddEvaluatedResultToChannel(1, result);
                Propagator.SendEvaluatedResult(result);
                Calculator.EvaluatedResults.Add(result);
            };

            // Quality-two positions are only logged and do not reach Recorder, Propagator or
            // Calculator.
            BathLevelEmfLanceInputDetectorQualityTwo.LancePositionFound += (result) =>
            {
                MlgLogger.Instance.WriteLogEntryAssync($"EMF Quality 2 LanceInput detected: {result.Value}", CategorySource.Service,
                    TraceEventType.Information, PriorityFilter.BathLevelEmf);
                //just display, dont use to calc or record
            };

            // A quality-one result stops both analyzers, so quality two cannot report after it.
            // The first result named BLpBHt, or null if none, is passed to State, and every result
            // is recorded on channel 1, collected and sent.
            BathLevelEmfAnalyzerQualityOne.EvaluationFound += (_, timestamp, results) =>
            {
                BathLevelEmfAnalyzerQualityOne.Deactivate();
                BathLevelEmfAnalyzerQualityTwo.Deactivate();

                //Log BathLevelEmf SampleIndex Quality 1 and log index result for state
                var firstResult = results.FirstOrDefault(evaluation => evaluation.Name == "BLpBHt");
                State.SetBathLevelEmfResult(firstResult);

                foreach (var result in results)
                {
                    Recorder.AddEvaluatedResultToChannel(1, result);
                    Calculator.EvaluatedResults.Add(result);
                    Propagator.SendEvaluatedResult(result);
                }

                // Only a non-null timestamp is sent, tagged Q1. ExternalEventOccured handles
                // translated timestamps carrying the same Q1 or Q2 identifier.
                if (timestamp != null)
                {
                    var req = new MlgOperationArgumentRequestBathLevelEmfWirelessCorrectedTimestamp()
                    {
                        Place = Place,
                        Identifier = "Q1",
                        PostCalcSampleTimestamp = (long)timestamp
                    };
                    MlgClientManager.Instance.Execute(req);
                }
            };

            // Stops only itself. Its results are not recorded or sent; only the BLpBHt result
            // reaches State, and a non-null timestamp is requested with the Q2 tag.
            BathLevelEmfAnalyzerQualityTwo.EvaluationFound += (_, timestamp, results) =>
            {
                BathLevelEmfAnalyzerQualityTwo.Deactivate();

                var firstResult = results.FirstOrDefault(evaluation => evaluation.Name == "BLpBHt");
                State.SetBathLevelEmfResult(firstResult);

                //Quality 2 corrected timestamp is also transmitted to method
                if (timestamp != null)
                {
                    var req = new MlgOperationArgumentRequestBathLevelEmfWirelessCorrectedTimestamp()
                    {
                        Place = Place,
                        Identifier = "Q2",
                        PostCalcSampleTimestamp = (long)timestamp
                    };
                    MlgClientManager.Instance.Execute(req);
                }
            };

            // All five observers share one handler, which takes the sender to log its target
            // temperature.
            TemperatureObserver400.EvaluationFound += new TemperatureObserver.EvaluationFoundEventHandler(TemperatureObserver_EvaluationFound);
            TemperatureObserver800.EvaluationFound += new TemperatureObserver.EvaluationFoundEventHandler(TemperatureObserver_EvaluationFound);
            TemperatureObserver1200.EvaluationFound += new TemperatureObserver.EvaluationFoundEventHandler(TemperatureObserver_EvaluationFound);
            TemperatureObserver1400.EvaluationFound += new TemperatureObserver.EvaluationFoundEventHandler(TemperatureObserver_EvaluationFound);
            TemperatureObserver1500.EvaluationFound += new TemperatureObserver.EvaluationFoundEventHandler(TemperatureObserver_EvaluationFound);

            //Quick tap: interrupt calibration signal analyzing if stop condition during calibration is detected
            QuikTapSecondaryChannelDelayTimerForStopThresholdDetector.SampleTimerElapsed += () =>
            {
                // The log names the stop detector through its string form.
                MlgLogger.Instance.WriteLogEntryAssync($"{nameof(QuikTapSecondaryChannelDelayTimerForStopThresholdDetector)} elapsed. Starting {QuikTapSecondaryChannelStopDetector}",
                    CategorySource.Service,
                    TraceEventType.Information, PriorityFilter.QuikTap);

                QuikTapSecondaryChannelDelayTimerForStopThresholdDetector.Deactivate(); //Timeout no longer needed
                QuikTapSecondaryChannelStopDetector.Activate();
            };

            // Affects only the secondary analyzers. The primary analyzers, State and the results
            // already collected stay unchanged.
            QuikTapSecondaryChannelStopDetector.StopDetected += (_, _) =>
            {
                MlgLogger.Instance.WriteLogEntryAssync($"{nameof(QuikTapSecondaryChannelStopDetector)}.StopDetected. Stopping EMF signal analyzers",
                    CategorySource.Service,
                    TraceEventType.Information, PriorityFilter.QuikTap);

                QuikTapSecondaryChannelStopDetector.Deactivate(); //Stop detector no longer needed                             
                QualityOneSignalAnalyzerSecondaryChannel.Deactivate();
                QualityTwoSignalAnalyzerSecondaryChannel.Deactivate();
                QualityThreeSignalAnalyzerSecondaryChannel.Deactivate();
                QualityFourSignalAnalyzerSecondaryChannel.Deactivate();
            };
        }

        /// <summary>
        /// The value is logged as seconds, then recorded on channel 0, sent and collected. The
        /// observers are not deactivated here.
        /// </summary>
        private void TemperatureObserver_EvaluationFound(TemperatureObserver sender, EvaluatedResult evaluatedResult)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"TemperatureObserver ({sender.TargetTemperatureCelcius}): {evaluatedResult.Value}s", CategorySource.Service,
                 TraceEventType.Information, PriorityFilter.BathLevelEmf);

            Recorder.AddEvaluatedResultToChannel(0, evaluatedResult);
            Propagator.SendEvaluatedResult(evaluatedResult);
            Calculator.EvaluatedResults.Add(evaluatedResult);
        }

        /// <summary>
        /// Returns the zero-based index of the result's evaluation type ID in _displayPositions, or
        /// -1 if absent; with duplicates the first index wins. For example, positions [3, 9, 9] and
        /// ID 9 give 1. It needs InitializeComponents to have filled the list.
        /// </summary>
        private int GetDisplayPosition(EvaluatedResult evaluationResult)
        {
            return _displayPositions.Contains(evaluationResult.EvaluationType.EvaluationTypeId) ? _displayPositions.ToList().IndexOf(evaluationResult.EvaluationType.EvaluationTypeId) : -1;
        }

        /// <summary>
        /// Passes the sender along so the state can tell which analyzer reported.
        /// </summary>
        private void HotMetalMeasurementTimeAnalyzer_EvaluationFound(SignalAnalyzerBase sender, EvaluatedResult evaluationResult)
        {
            State.HotMetalBathTempFound(sender, evaluationResult);
        }

        /// <summary>
        /// Channel open means a wire break on channel 0. The observer and CJC monitor stop before
        /// the transition, so neither reports again while the state changes.
        /// </summary>
        private void _primaryChannelObserver_ChannelOpen()
        {
            MlgLogger.Instance.WriteLogEntryAssync($"Place {Place} _primaryChannelObserver_ChannelOpen in {this}", CategorySource.Service,
                TraceEventType.Information, PriorityFilter.CeloxApplication);

            PrimaryChannelObserver.Deactivate();
            CjcStateMonitor.Deactivate();
            State = State.WireBreakChannel0();
        }

        /// <summary>
        /// Hold the last QualityOne result of each channel. They are set only in the two evaluation
        /// handlers and never cleared in this class.
        /// </summary>
        public EvaluatedResult PrimaryChannelEvaluation { get; private set; }
        public EvaluatedResult SecondaryChannelEvaluation { get; private set; }

        /// <summary>
        /// Every quality's analyzer is deactivated and gets the calculator's display positions.
        /// Only a QualityOne result is recorded, sent, kept, given a plateau marker and passed to
        /// State. For example, a QualityThree result only stops its analyzer.
        /// </summary>
        private void PrimaryChannelEvaluationFound(SignalAnalyzerBase sender, EvaluatedResult result)
        {
            sender.Deactivate();
            sender.DisplayPositions = Calculator.DisplayPositions;
            if (result.Quality == EvaluatedResultQuality.QualityOne)
            {
                Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                Calculator.EvaluatedResults.Add(result);
                Propagator.SendEvaluatedResult(result);

                PrimaryChannelEvaluation = result;
                // Runs after the channel result is recorded and collected, so the marker follows
                // it in Recorder and Calculator.
                CreatePlateauMarkerResult(result);

                // In the QuikTap preset, intermediate calculations run over everything collected
                // so far. Each result is added to MeasurementData, and the whole list is then sent
                // once, before the state transition.
                if(CeloxPresetMode == QuikTapPresetMode)
                {
                    //perform SB-171 calculations                 
                    var calculatedResults = Calculator.DoCalculation(Cynerix.MultilabGlobal.Service.Components.PostCalculator.CalculationType.Intermediate);

                    foreach (var calculatedResult in calculatedResults)
                    {
                        MeasurementData.AddCalculatedResult(calculatedResult);
                    }

                    Propagator.SendCalculatedResult(calculatedResults);
                }

                // The channel number comes from the result; the primary analyzers were built with
                // channel 0.
                State = State.EvaluationFound(result.ChannelNumber);
            }
        }

        /// <summary>
        /// Same flow as the primary handler, except it logs first and stores
        /// SecondaryChannelEvaluation.
        /// </summary>
        private void SecondaryChannelEvaluationFound(SignalAnalyzerBase sender, EvaluatedResult result)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"Place {Place} SecondaryChannelEvaluationFound in {this}", CategorySource.Service,
                TraceEventType.Information, PriorityFilter.CeloxApplication);

            sender.Deactivate();
            sender.DisplayPositions = Calculator.DisplayPositions;

            if (result.Quality == EvaluatedResultQuality.QualityOne)
            {
                Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                Calculator.EvaluatedResults.Add(result);
                Propagator.SendEvaluatedResult(result);
                SecondaryChannelEvaluation = result;
                CreatePlateauMarkerResult(result);

                if(CeloxPresetMode == QuikTapPresetMode)
                {
                    //perform SB-171 calculations
                    var calculatedResults = Calculator.DoCalculation(Cynerix.MultilabGlobal.Service.Components.PostCalculator.CalculationType.Intermediate);

                    foreach (var calculatedResult in calculatedResults)
                    {
                        MeasurementData.AddCalculatedResult(calculatedResult);
                    }

                    Propagator.SendCalculatedResult(calculatedResults);
                }

                State = State.EvaluationFound(result.ChannelNumber);
            }
        }

        /// <summary>
        /// Picks S0_Ind for channel 0 and S1_Ind for any other channel. A valid channel result with
        /// EndIndex 4210 gives a Valid marker with Value 4210. Any other state gives a marker with
        /// that same state and no Value set.
        /// </summary>
        internal void CreatePlateauMarkerResult(EvaluatedResult channelEvaluatedResult)
        {
            var plateauEvaluationType = EvaluationTypeEntity.SelectByName(channelEvaluatedResult.ChannelNumber == 0 ? "S0_Ind" : "S1_Ind");

            EvaluatedResult plateauEvaluatedResult;
            // For a valid result, the marker carries the plateau EndIndex as its value and is
            // valid too. Otherwise Value is left at its default and the state is copied from the
            // channel result.
            if (channelEvaluatedResult.State == ResultState.Valid)
            {
                plateauEvaluatedResult = new EvaluatedResult
                {
                    Name = plateauEvaluationType.Name,
                    DisplayName = plateauEvaluationType.Description,
                    Unit = UnitSeconds,
                    Timestamp = -1,
                    WindowHeight = -1,
                    WindowLength = -1,
                    Value = channelEvaluatedResult.EndIndex,
                    ChannelNumber = channelEvaluatedResult.ChannelNumber,
                    EndIndex = -1,
                    BeginIndex = -1,
                    Quality = EvaluatedResultQuality.Undefined,
                    State = ResultState.Valid,
                    EvaluationType = plateauEvaluationType,
                    NumberOfDecimals = 1,
                    DrawOnGraph = false
                };
            }
            else
            {
                plateauEvaluatedResult = new EvaluatedResult
                {
                    Name = plateauEvaluationType.Name,
                    DisplayName = plateauEvaluationType.Description,
                    Unit = UnitSeconds,
                    Timestamp = -1,
                    WindowHeight = -1,
                    WindowLength = -1,
                    ChannelNumber = channelEvaluatedResult.ChannelNumber,
                    EndIndex = -1,
                    BeginIndex = -1,
                    Quality = EvaluatedResultQuality.Undefined,
                    State = channelEvaluatedResult.State,
                    EvaluationType = plateauEvaluationType,
                    NumberOfDecimals = 1,
                    DrawOnGraph = false
                };
            }

            // The display position is resolved before the marker is recorded, collected and sent.
            plateauEvaluatedResult.DisplayPosition = GetDisplayPosition(plateauEvaluatedResult);

            Recorder.AddEvaluatedResultToChannel(plateauEvaluatedResult.ChannelNumber, plateauEvaluatedResult);
            Calculator.EvaluatedResults.Add(plateauEvaluatedResult);
            Propagator.SendEvaluatedResult(plateauEvaluatedResult);
        }

        /// <summary>
        /// Creates a new ApplicationInfo object for the Celox application
        /// </summary>
        /// <returns>The new application info object</returns>
        private ApplicationInfo GetApplicationInfo()
        {
            // Built fresh on every call from current parameters, so clients always get the present
            // configuration.
            var info = new ApplicationInfo
            {
                ApplicationName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.CeloxApplicationDisplayName),//Name of Celox Preset Mode
                ProbeType = Probe,
                XAxisFormat = "0",
                XAxisMinLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxMinXAxixValue),
                XAxisMaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxMaxXAxisValue),
                HeatNumber = MeasurementData.HeatNumber,
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval),
                BathLevelTemp = BathLevelHelper.GetValue(Place),
                BathLevelAbbr = SystemConfigurator.Instance.GetCurrentTemperatureMode().Unit.Abbreviation,
            };

            // Channels are added in the order 0, then lance channel 2, then 1.
            info.Channels.Add(new ChannelInfo
            {
                AxisType = ChannelAxisType.Left,
                ChannelNumber = 0,
                DisplayName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.CeloxFirstChannelDisplayName),
                Format = "0.0",
                MaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxFirstChannelMaxAxisValue),
                MinLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxFirstChannelMinAxisValue),
                UnitName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.CeloxFirstChannelUnitName)
            });

            //Add for infos for main and bath level probe
            var conf = SystemConfigurator.Instance.CurrentCommunicationSettings.ToArray();
            // Decides, together with the place and communication settings, whether the lance
            // position curve is shown.
            bool isSCT = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.VisualizeLancePositionCurve);
            info.VisualizeLancePositionCurve = ApplicationInfo.ShouldVisualizeLancePositionCurve(Place, conf, isSCT);

            // The lance axis uses MinValidLancePosition and MaxValidLancePosition. They are public
            // fields that default to -1 and are never written in this class.
            info.Channels.Add(new ChannelInfo
            {
                AxisType = ChannelAxisType.Right,
                ChannelNumber = 2,
                DisplayName = "Lance",
                Format = "0.0",
                MaxLevel = MaxValidLancePosition,
                MinLevel = MinValidLancePosition,
                UnitName = ""
            });

            info.Channels.Add(new ChannelInfo
            {
                AxisType = ChannelAxisType.Right, //Secondary Channel, but still add to color subscription
                ChannelNumber = 1,
                DisplayName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.CeloxSecondChannelDisplayName),
                Format = "0.0",
                MaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxSecondChannelMaxAxisValue),
                MinLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.CeloxSecondChannelMinAxisValue),
                UnitName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.CeloxSecondChannelUnitName)
            });

            // Uses the same formula parameter as the calculator, read again here.
            List<Formula> formulas = SystemConfigurator.Instance.GetFormulas(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.CeloxApplicationFormulaId), Place);

            Unit unitNone, unitChan1, unitChan2, unitMs, lancePositionUnit;
            EvaluationTypeEntity evalChan1, evalChan2, bathLevelSampleIndexEvalType, lancePositionEvalType, bathLevelTimeStampEvalType,
                emfRealtimeSampleIndexEvalType, emfSampleIndexEvalType, lancePositionLineEvalType, emfJumpEvaluationType,
                temperature400EvalType, temperature800EvalType, temperature1200EvalType, temperature1400EvalType, temperature1500EvalType,
                plateauEvaluationType1, plateauEvaluationType2, quikTapRowNr, quikTapRowCounter, quikTapNrOfDrops;
            using (DataManager dm = new DataManager())
            {
                unitNone = Unit.GetUnitByAbbreviation("", LanguageEnum.ENG);
                evalChan1 = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EvaluationNameFirstChannel), dm);
                evalChan2 = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EvaluationNameSecondChannel), dm);
                unitChan1 = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EvaluationUnitFirstChannel), LanguageEnum.ENG, dm);
                unitChan2 = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EvaluationUnitSecondChannel), LanguageEnum.ENG, dm);

                //Bath Level
                bathLevelSampleIndexEvalType = EvaluationTypeEntity.SelectByName("BLTS");
                lancePositionEvalType = EvaluationTypeEntity.SelectByName("BlLp");
                bathLevelTimeStampEvalType = EvaluationTypeEntity.SelectByName("Bl_DL");
                unitMs = Unit.GetUnitByAbbreviation("ms", LanguageEnum.ENG);
                emfRealtimeSampleIndexEvalType = EvaluationTypeEntity.SelectByName("BL_RT");
                emfSampleIndexEvalType = EvaluationTypeEntity.SelectByName("BLpBHt");
                lancePositionLineEvalType = EvaluationTypeEntity.SelectByName("BLpBH");
                emfJumpEvaluationType = EvaluationTypeEntity.SelectByName("BLpBJ");
                lancePositionUnit = Unit.GetUnitByAbbreviation("Pos", LanguageEnum.ENG);

                //Temperature observers
                temperature400EvalType = EvaluationTypeEntity.SelectByName("T4");
                temperature800EvalType = EvaluationTypeEntity.SelectByName("T8");
                temperature1200EvalType = EvaluationTypeEntity.SelectByName("T12");
                temperature1400EvalType = EvaluationTypeEntity.SelectByName("T14");
                temperature1500EvalType = EvaluationTypeEntity.SelectByName("T15");

                //Plateau Evaluation
                plateauEvaluationType1 = EvaluationTypeEntity.SelectByName("S0_Ind");
                plateauEvaluationType2 = EvaluationTypeEntity.SelectByName("S1_Ind");

                //QuikTap Metadata
                quikTapRowNr = EvaluationTypeEntity.SelectByName("RowNr");
                quikTapRowCounter = EvaluationTypeEntity.SelectByName("RowCou");
                quikTapNrOfDrops = EvaluationTypeEntity.SelectByName("NrOfDr");
            }

            // For each matching detail the dictionary is rebuilt and both result lists are
            // overwritten, so with several matching details the last one wins. With none, both
            // lists keep their defaults.
            foreach (var appDetail in SystemConfigurator.Instance.GetCurrentApplicationDetails()[Place].Where(appDetail => appDetail.ApplicationTypeId == APPLICATION_TYPE_ID))
            {
                // Maps each evaluation type to the unit its results use. Temperature and plateau
                // entries use the seconds unit; the bath level index and delay entries use
                // milliseconds.
                var availDict = new Dictionary<EvaluationTypeEntity, Unit>
                {
                    {evalChan1, unitChan1},
                    {evalChan2, unitChan2},
                    {bathLevelSampleIndexEvalType, unitMs},
                    {lancePositionEvalType, lancePositionUnit},
                    {bathLevelTimeStampEvalType, unitMs},
                    {emfRealtimeSampleIndexEvalType, unitMs},
                    {emfSampleIndexEvalType, unitMs},
                    {lancePositionLineEvalType, lancePositionUnit},
                    {emfJumpEvaluationType, unitChan2},
                    {temperature400EvalType, UnitSeconds},
                    {temperature800EvalType, UnitSeconds},
                    {temperature1200EvalType, UnitSeconds},
                    {temperature1400EvalType, UnitSeconds},
                    {temperature1500EvalType, UnitSeconds},
                    {plateauEvaluationType1, UnitSeconds},
                    {plateauEvaluationType2, UnitSeconds},
                    {quikTapRowNr, unitNone},
                    {quikTapRowCounter, unitNone},
                    {quikTapNrOfDrops, unitNone}
                };
                info.AvailableResults = GetAvailableResultsList(appDetail.ModelAppDisplay.DisplayValues, formulas, availDict);
                info.ScoreboardResults = GetScoreboardDisplayResultsList(1, appDetail.ModelAppRemoteDisplay.ScoreboardEvaluationLinks.ToList(), formulas, availDict);
            }

            return info;
        }

        /// <summary>
        /// Info is rebuilt on every call rather than cached.
        /// </summary>
        public override void SendApplicationInfoToClients()
        {
            Propagator.SendApplicationInfo(GetApplicationInfo());
        }

        /// <summary>
        /// The seconds unit, assigned in the constructor.
        /// </summary>
        public Unit UnitSeconds { get; }
        public double MinValidLancePosition = -1;
        public double MaxValidLancePosition = -1;

        /// <summary>
        /// Sends to one client in a fixed order: application info first, then the started notice,
        /// then the data already recorded.
        /// </summary>
        public override void SendRecordedMeasurementDataToClient(IMeasurementCallbackHandler client)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"Place {Place} SendRecordedMeasurementDataToClient in {this}", CategorySource.Service,
                         TraceEventType.Information, PriorityFilter.CeloxApplication);

            Propagator.SendApplicationInfoToSpecificClient(client, GetApplicationInfo());
            Propagator.SendStartedToSpecificClient(client);
            Propagator.SendExistingDataToSpecificClient(client, MeasurementData);

        }

        /// <summary>
        /// Assigns both sample lists to MeasurementData.
        /// </summary>
        public override void ProbeDetectionBufferArrived(List<General.Instrument.InstrumentSample> samplesBeforeDetection, List<General.Instrument.InstrumentSample> samplesAfterDetection)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"Place {Place} ProbeDetectionBufferArrived in {this}", CategorySource.Service,
                TraceEventType.Information, PriorityFilter.CeloxApplication);

            MeasurementData.SamplesBufferAfterProbeDetection = samplesAfterDetection;
            MeasurementData.SamplesBufferBeforeProbeDetection = samplesBeforeDetection;
        }

        /// <summary>
        /// 50 Hz suppression is the inverse of BathLevelEnabled. For example, BathLevelEnabled true
        /// sends EnableSuppressionFilter false and EnableBathLevel true.
        /// </summary>
        public override bool SetApplicationAdc()
        {
           return SetApplicationAdc(!BathLevelEnabled);
        }

        /// <summary>
        /// In Simulation nothing is sent and the method returns true.
        /// </summary>
        public bool SetApplicationAdc(bool enable50HzSuppression)
        {
            if (Place != Places.Simulation)
            {
                MlgLogger.Instance.WriteLogEntryAssync($"Place {Place} SetApplicationAdc in {this}", CategorySource.Service,
                  TraceEventType.Information, PriorityFilter.CeloxApplication);

                AdcLogger.Log("Place {0} SetApplicationAdc in {1}", Place.ToString(), this.ToString());

                // Channel 1 always uses the S thermocouple ADC type. Its burnout is
                // BO_Enabled_Negative when SCConfAppEnableSecondaryChannelMinMax is set, and the
                // configured burnout otherwise.
                var res = MlgClientManager.Instance.Execute(new MlgOperationArgumentConfigADC
                {
                    Place = Place,
                    Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>
                {
                    new MlgOperationArgumentConfigADC.AdcConfiguration
                    {
                        // Channel 0 takes its thermocouple type, scale and burnout from
                        // parameters, and its ADC type is derived from that thermocouple type.
                        ChannelId = 0,
                        tcType = (ThermoCoupleType) SystemConfigurator.Instance.GetParameterValue<int>(Place,
                            ParameterName.UsedThermocoupleType),
                        scale = (TemperatureScale)SystemConfigurator.Instance.GetParameterValue<int>(Place,
                            ParameterName.UsedTemperatureScale),
                        ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(Place,
                            ParameterName.Burnout),
                        adcType =
                            ((ThermoCoupleType) SystemConfigurator.Instance.GetParameterValue<int>(Place,
                                ParameterName.UsedThermocoupleType)).ThermoCoupleTypeToAdcType(),
                        TempMode =
                            (TemperatureModeEnum) SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                        CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.ColdjunctionCompensationEnabled)
                    },
                    new MlgOperationArgumentConfigADC.AdcConfiguration
                    {
                       ChannelId = 1,
                       tcType = (ThermoCoupleType) SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.UsedThermocoupleType),
                       scale = (TemperatureScale)SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.UsedTemperatureScale),
                       ChannelBurnout = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.SCConfAppEnableSecondaryChannelMinMax) ? Burnout.BO_Enabled_Negative : (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.Burnout),
                       adcType = AdcType.ADC_TYPE_Thermocouple_S,
                       TempMode = (TemperatureModeEnum) SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                       CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.ColdjunctionCompensationEnabled)
                    }
                },
                    EnableSuppressionFilter = enable50HzSuppression,
                    EnableBathLevel = BathLevelEnabled,
                });

                // Starts wireless EMF detection only without the bath level sensor and with an EMF
                // quality on. It runs whatever the ADC call returned, and the method still returns
                // that ADC result.
                if (BathLevelEnabled == false && BathLevelEmfEnabled)
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentStartBathLevelEmfDetectionWireless() { Place = Place });
                return res;
            }
            return true;
        }

        /// <summary>
        /// Outside Simulation, sends a fixed configuration (S type, ITS-90, suppression on, bath
        /// level off) for both channels, then stops EMF detection.
        /// </summary>
        public override void ResetAdc()
        {
            if (Place != Places.Simulation)
            {
                MlgLogger.Instance.WriteLogEntryAssync($"Place {Place} ResetAdc in {this}", CategorySource.Service,
                    TraceEventType.Information, PriorityFilter.CeloxApplication);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentConfigADC
                {
                    Place = Place,
                    Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>
                    {
                        new MlgOperationArgumentConfigADC.AdcConfiguration
                        {
                            ChannelId = 0,
                            tcType = ThermoCoupleType.S,
                            scale = TemperatureScale.GS_ITS_90,
                            ChannelBurnout = (Burnout) SystemConfigurator.Instance.GetParameterValue<int>(Place,
                                ParameterName.Burnout),
                            adcType = AdcType.ADC_TYPE_Thermocouple_S,
                            TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.ColdjunctionCompensationEnabled)
                        },
                        new MlgOperationArgumentConfigADC.AdcConfiguration
                        {
                            ChannelId = 1,
                            tcType = ThermoCoupleType.S,
                            scale = TemperatureScale.GS_ITS_90,
                            ChannelBurnout = (Burnout) SystemConfigurator.Instance.GetParameterValue<int>(Place,
                                ParameterName.Burnout),
                            adcType = AdcType.ADC_TYPE_Thermocouple_S,
                            TempMode = (TemperatureModeEnum) SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.ColdjunctionCompensationEnabled)
                        }
                    },
                    EnableSuppressionFilter = true, //Best Effort: Always suppress filter on celox when SC is switched off
                    EnableBathLevel = false,        //Best Effort: Always disable BathLevel sensor configuration on detection
                });

                MlgClientManager.Instance.Execute(new MlgOperationArgumentStopBathLevelEmfDetection() { Place = Place });
            }
        }

        /// <summary>
        /// Convert.ToDecimal throws OverflowException for NaN, infinity or values outside the
        /// decimal range, leaving the fields set before the failure in place.
        /// </summary>
        public override void ModuleAndCjcTempReceived(double cjcTemp, double cjcTimeStamp, double moduleTemp, double moduleTimeStamp)
        {
            MeasurementData.CjcTemp = Convert.ToDecimal(cjcTemp);
            MeasurementData.ModuleTemp = Convert.ToDecimal(moduleTemp);
            MeasurementData.CjcTimeStamp = Convert.ToDecimal(cjcTimeStamp);
            MeasurementData.ModuleTimeStamp = Convert.ToDecimal(moduleTimeStamp);
        }

        /// <summary>
        /// Acts only in ReadyToMeasureState; in any other state the stop is ignored here.
        /// </summary>
        public override void DataAcquisitionStopped()
        {
            MlgLogger.Instance.WriteLogEntryAssync($"Place {Place} DataAcquisitionStopped in {this}", CategorySource.Service,
                TraceEventType.Information, PriorityFilter.CeloxApplication);

            if (State is ReadyToMeasureState)
            {
                State = State.DataAquisitionStopped();
            }
        }

        /// <summary>
        /// Like DataAcquisitionStopped, only the ready state receives NewSetIsBeingActivated.
        /// </summary>
        public override void NewSetActivating()
        {
            if (State is ReadyToMeasureState)
            {
                State = State.NewSetIsBeingActivated();
            }
        }

        /// <summary>
        /// Only in the ready state: the green lamp is switched off, the other lamps are left
        /// unchanged, and the probe type is resent.
        /// </summary>
        protected override void VerifyGreenLampState()
        {
            if (State is ReadyToMeasureState)
            {
                var resendLampAndProbeArguments = new MlgOperationArgumentResendProbeAndLamps
                {
                    Place = Place,
                    Lamps = new Lamps
                    {
                        Green = OnOffState.Off,
                        Blue = OnOffState.UnChanged,
                        Red = OnOffState.UnChanged,
                        HornOrBlueLamp = OnOffState.UnChanged,
                        Yellow = OnOffState.UnChanged
                    },
                    ProbeType = Probe
                };
                MlgClientManager.Instance.Execute(resendLampAndProbeArguments);
            }
        }

        /// <summary>
        /// Runs once. The aborted flag is set before the transition, so a nested or later abort is
        /// ignored, and a finished application or null State skips it entirely.
        /// </summary>
        public override void AbortApplication(ErrorCode errorCode)
        {
            if (State != null && !ApplicationIsDone && !ApplicationAborted)
            {
                ApplicationAborted = true;
                MlgLogger.Instance.WriteLogEntryAssync($"Place {Place} AbortApplication in {this}", CategorySource.Service,
                      TraceEventType.Information, PriorityFilter.CeloxApplication);

                State = State.AbortApplication(errorCode);

                // After the abort transition, a WIRE_BREAK that leaves a non-ready state also gets
                // PostbufferingFinished at once. Any other error code stops after the abort
                // transition.
                if (!(State is ReadyToMeasureState) && (errorCode == ErrorCode.WIRE_BREAK || errorCode == ErrorCode.WIRE_BREAK))

                {
                    State = State.PostbufferingFinished();

                }
            }
        }

        /// <summary>
        /// The first four event types are exclusive branches. The translated-timestamp check is a
        /// separate if, but its type differs from the others, so at most one branch acts.
        /// </summary>
        public override void ExternalEventOccured(ExternalEvent occuredEvent)
        {
            if (occuredEvent.EventType == ExternalEventType.BathLevel)
            {
                // The lance detector starts on every BathLevel event; the DIO delay and the sample
                // index are set only when their keys are present.
                LanceInputDetector.EventTimeStamp = occuredEvent.Timestamp;
                LanceInputDetector.Activate();

                IDictionary<string, object> dict = occuredEvent.CustomInformation;

                if (dict.TryGetValue("TimeStampDIO", out var tsDioValue))
                {
                    BathLevelDelayDetector.FirstTimeStamp = occuredEvent.Timestamp;
                    // The DIO value is unboxed as DateTime, so any other stored type throws
                    // InvalidCastException.
                    BathLevelDelayDetector.SecondTimeStamp = (DateTime)tsDioValue;
                    BathLevelDelayDetector.Activate();
                }

                if (dict.TryGetValue("SampleTime", out var sampleIndexValue))
                {
                    // Convert.ToInt64 rounds a fractional value to the nearest integer, with ties
                    // to even; for example 12.5 becomes 12.
                    BathLevelSampleIndexDetector.Timestamp = Convert.ToInt64(sampleIndexValue);
                }

                // Each BathLevel event requests wireless EMF detection again while an EMF quality
                // is enabled.
                if (BathLevelEmfEnabled)
                {
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentStartBathLevelEmfDetectionWireless()
                    {
                        Place = Place
                    });
                }
            }

            //Handle incoming Timestamps Real Time
            else if (occuredEvent.EventType == ExternalEventType.BathLevelEmfRealTime)
            {
                //if quality 1 is not active => return
                if (!BathLevelEmfQualityOneEnabled)
                    return;

                // SampleTime is bound at run time through dynamic and cast to long. The event is
                // ignored while quality one is disabled.
                BathLevelEmfSampleIndexDetectorRealTime.Timestamp = (long)((dynamic)occuredEvent.CustomInformation).SampleTime;
            }

            //Handle incoming Timestamps Quality One
            else if (occuredEvent.EventType == ExternalEventType.BathLevelEmfPostCalc)
            {
                //if quality 1 is not active => return
                if (!BathLevelEmfQualityOneEnabled)
                    return;

                // Sets the quality-one index timestamp and starts the quality-one lance detector
                // with the event time. A Q1 translated timestamp can start the same detector.
                BathLevelEmfSampleIndexDetectorQualityOne.Timestamp = (long)((dynamic)occuredEvent.CustomInformation).SampleTime;

                //DebugLog
                MlgLogger.Instance.WriteLogEntryAssync($"Start LanceInputDetector for Timestamp {occuredEvent.Timestamp} ({BathLevelEmfSampleIndexDetectorQualityOne.Timestamp})", CategorySource.Service,
                TraceEventType.Information, PriorityFilter.BathLevelEmf);

                //Activate LanceLineDetector/ Activate EMF Detection
                BathLevelEmfLanceInputDetectorQualityOne.EventTimeStamp = occuredEvent.Timestamp;
                BathLevelEmfLanceInputDetectorQualityOne.Activate();
            }

            //Handle incoming Timestamps Quality Two
            else if (occuredEvent.EventType == ExternalEventType.BathLevelEmf_EmfOnly)
            {
                //if quality 2 is not active => return
                if (!BathLevelEmfQualityTwoEnabled)
                    return;

                // Same as the quality-one branch, but for the EMF-only event, gated by
                // BathLevelEmfQualityTwoEnabled.
                BathLevelEmfSampleIndexDetectorQualityTwo.Timestamp = (long)((dynamic)occuredEvent.CustomInformation).SampleTime;

                //DebugLog
                MlgLogger.Instance.WriteLogEntryAssync($"Start LanceInputDetector for Timestamp {occuredEvent.Timestamp} ({BathLevelEmfSampleIndexDetectorQualityTwo.Timestamp})", CategorySource.Service,
                TraceEventType.Information, PriorityFilter.BathLevelEmf);

                //Activate LanceInputDetector/ Activate EMF Detection
                BathLevelEmfLanceInputDetectorQualityTwo.EventTimeStamp = occuredEvent.Timestamp;
                BathLevelEmfLanceInputDetectorQualityTwo.Activate();
            }

            //Handle incoming Event Custom Timestamps
            if (occuredEvent.EventType == ExternalEventType.BathLevelEmfWirelessTranslatedTimestamp)
            {
                // Identifier is compared through dynamic binding. Any value other than Q1 or Q2 is
                // ignored. Unlike the other EMF branches, no quality flag is checked here.
                dynamic ci = occuredEvent.CustomInformation;

                if (ci.Identifier == "Q1")
                {
                    //Activate LanceInputDetector/ Activate EMF Detection
                    BathLevelEmfLanceInputDetectorQualityOne.EventTimeStamp = occuredEvent.Timestamp;

                    //DebugLog
                    MlgLogger.Instance.WriteLogEntryAssync($"Start LanceInputDetector based on Q1 for Timestamp {occuredEvent.Timestamp} ({BathLevelEmfLanceInputDetectorQualityOne.EventTimeStamp})", CategorySource.Service,
                        TraceEventType.Information, PriorityFilter.BathLevelEmf);

                    BathLevelEmfLanceInputDetectorQualityOne.Activate();
                }
                else if (ci.Identifier == "Q2")
                {
                    //Activate LanceInputDetector/ Activate EMF Detection
                    BathLevelEmfLanceInputDetectorQualityTwo.EventTimeStamp = occuredEvent.Timestamp;

                    //DebugLog
                    MlgLogger.Instance.WriteLogEntryAssync($"Start LanceInputDetector based on Q2 for Timestamp {occuredEvent.Timestamp} ({BathLevelEmfLanceInputDetectorQualityTwo.EventTimeStamp})", CategorySource.Service,
                        TraceEventType.Information, PriorityFilter.BathLevelEmf);

                    BathLevelEmfLanceInputDetectorQualityTwo.Activate();
                }
            }
        }

        /// <summary>
        /// A non-QuikTap preset only logs an error; the StartDetectedExternalPulse transition runs
        /// in every preset.
        /// </summary>
        protected override void OnTriggerQuikTapStart()
        {
            if(CeloxPresetMode != QuikTapPresetMode)//no error as we don't want that a non-CeloxApp program crashes because of the QuikTap check
            {
                MlgLogger.Instance.WriteLogEntryAssync("Measurement start triggered by Level2 but NOT configured as QuikTap. Load the correct application preset!", CategorySource.Service,
                        TraceEventType.Error, PriorityFilter.BathLevelEmf);
            }
            State = State.StartDetectedExternalPulse();
        }
    }
}
