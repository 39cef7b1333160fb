/*
 * Runs one measurement at a place as a state machine built from sample-driven components.
 * InitializeComponents builds timers, a current validator, a recorder, a propagator, two PLC
 * notifiers, a channel observer, lance-position and time-delay detectors and a post-calculator
 * from per-place configuration. It then wires their events to transition methods on the current
 * DdlState, and each transition's return value becomes the new State. A slag detection marks the
 * measurement started and stores, sends and feeds its result to the calculator. A later steel
 * detection does the same and starts the lance-position wait. SetApplicationAdc and ResetAdc
 * switch the two ADC channels between measurement and default configuration, and
 * GetApplicationInfo describes channels and results for clients.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cynerix.MultilabGlobal.Service.Components;
using Cynerix.MultilabGlobal.Service.DdlApplication.State;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.UserWarnings;
using Cynerix.MultilabGlobal.Ads;

namespace Cynerix.MultilabGlobal.Service.DdlApplication
{
    /// <summary>
    /// Holds the live state object and every component it drives; the state classes reach the
    /// components through the public properties below.
    /// </summary>
    public class DdlApplication : ApplicationBase
    {
        /// <summary>
        /// Compared with ApplicationDetails.ApplicationTypeId and passed to the evaluation-link and
        /// scoreboard lookups, so only configuration rows carrying this id feed display positions,
        /// decimals and result lists.
        /// </summary>
        private const int ApplicationTypeId = 4;

        /// <summary>
        /// Set to true only by the slag (primary) notifier handler; the steel (secondary) handler
        /// checks it to decide whether a steel result is recorded and sent.
        /// </summary>
        private bool _measurementStarted;
        private DdlState _state;
        private SampleIndexer _indexer;
        private CurrentValidator _currentValidator;
        private MeasurementRecorder _recorder;
        private MeasurementPropagator _propagator;
        private PlcDdlNotifier _primaryChannelNotifier;
        private PlcDdlNotifier _secondaryChannelNotifier;
        private PostCalculator _calculator;
        private CurrentBasedChannelObserver _observer;

        public bool MeasurementStarted
        {
            get { return _measurementStarted; }
            set { _measurementStarted = value; }
        }

        /// <summary>
        /// Declared volatile so a write made on one thread is seen by reads on other threads;
        /// starts as true.
        /// </summary>
        public volatile bool IsValidProbe = true;

        /// <summary>
        /// Used as the lower axis bound of the lance channel in GetApplicationInfo; if nothing
        /// assigns it, the axis runs from -1 to -1.
        /// </summary>
        public double MinValidLancePosition = -1;

        /// <summary>
        /// Upper axis bound of the lance channel sent to clients; keeps -1 unless assigned
        /// elsewhere.
        /// </summary>
        public double MaxValidLancePosition = -1;

        /// <summary>
        /// Writes the heat number and configured display name into MeasurementData before any
        /// component exists, so both are present when the recorder later receives the same
        /// MeasurementData object.
        /// </summary>
        public DdlApplication(Places place, string heatNumber)
            : base(place)
        {
            MeasurementData.HeatNumber = heatNumber;
            MeasurementData.ApplicationDisplayName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.DDLDisplayName);
        }

        /// <summary>
        /// Every event handler in this class replaces this value with whatever the current state's
        /// transition method returns, so the state object alone decides the next state.
        /// </summary>
        public DdlState State
        {
            get { return _state; }
            set { _state = value; }
        }

        public SampleIndexer Indexer { get { return _indexer; } }
        public CurrentValidator CurrentValidator { get { return _currentValidator; } }
        public SampleTimer SteelSlagTravelTimeoutTimer { get; private set; }
        public SampleTimer WaitForSteelLancePositionTimer { get; private set; }
        public MeasurementRecorder Recorder { get { return _recorder; } }
        public MeasurementPropagator Propagator { get { return _propagator; } }
        public PlcDdlNotifier PrimaryChannelNotifier { get { return _primaryChannelNotifier; } }
        public PlcDdlNotifier SecondaryChannelNotifier { get { return _secondaryChannelNotifier; } }
        public PostCalculator Calculator
        {
            get { return _calculator; }
            set { _calculator = value; }
        }
        public CurrentBasedChannelObserver Observer
        {
            get { return _observer; }
            set { _observer = value; }
        }
        public LanceInputDetector SlagLanceInputDetector { get; private set; }
        public LanceInputDetector SteelLanceInputDetector { get; private set; }
        public TimeDelayDetector SlagDelayDetector { get; private set; }
        public TimeDelayDetector SteelDelayDetector { get; private set; }

        /// <summary>
        /// Forwards the stop only while still waiting, in ReadyToMeasure or WaitingSlagDetectState;
        /// in any other state this call changes nothing, and AbortApplication is the route that
        /// forces the same transition from any state.
        /// </summary>
        public override void DataAcquisitionStopped()
        {         
            if (State is ReadyToMeasure || State is WaitingSlagDetectState)
            {
                State = State.DataAquisitionStopped();
            }               
        }

        /// <summary>
        /// In the two waiting states, resends the probe type together with a lamp set in which only
        /// green is on; in other states no lamp command is sent.
        /// </summary>
        protected override void VerifyGreenLampState()
        {
            if (State is ReadyToMeasure || State is WaitingSlagDetectState)
            {
                MlgOperationArgumentResendProbeAndLamps argument = new MlgOperationArgumentResendProbeAndLamps
                ()
                {
                    Place = Place,
                    Lamps = new Lamps() { Green = OnOffState.On, Blue = OnOffState.Off, Red = OnOffState.Off, HornOrBlueLamp = OnOffState.Off, Yellow = OnOffState.Off},
                    ProbeType = Probe
                };

                MlgClientManager.Instance.Execute(argument);
            }
        }

        /// <summary>
        /// Uses the same waiting-state filter as DataAcquisitionStopped, so activating a new set
        /// mid-measurement leaves the state unchanged.
        /// </summary>
        public override void NewSetActivating()
        {
            if (State is ReadyToMeasure || State is WaitingSlagDetectState)
            {
                State = State.NewSetIsBeingActivated();
            }
        }

        protected override void ValidateParameters()
        {
            
        }

        /// <summary>
        /// Order matters here: display positions are gathered first because several components
        /// receive that list, events are coupled only after every component exists, and the first
        /// state is created last.
        /// </summary>
        protected override void InitializeComponents()
        {
            // Collects the display value IDs of every matching application detail; if none match,
            // the list stays empty. The same list instance is handed to both notifiers, the
            // calculator and all four detectors.
            List<int> displayPositions = new List<int>();

            foreach (ApplicationDetails applicationDetail in SystemConfigurator.Instance.GetCurrentApplicationDetails()[Place])
            {
                if (applicationDetail.ApplicationTypeId == DdlApplication.ApplicationTypeId)
                {
                    applicationDetail.ModelAppDisplay.DisplayValues.ForEach(v => { displayPositions.Add(v.ID); });
                }
            }

            _indexer = new SampleIndexer();
            _indexer.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            _indexer.StartIndex = 0.1;
            _indexer.InitializeComponent();

            _currentValidator = new CurrentValidator();
            // Watches the steel channel's supply current against the configured upper and lower
            // limits over the validation time; its result arrives through CurrentValidatorDone.
            _currentValidator.ChannelNumber = (int)SpecialChannel.Steel;
            _currentValidator.MaximumSupplyCurrent = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDL_IQ_UL);
            _currentValidator.MinimumSupplyCurrent = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDL_IQ_LL);
            _currentValidator.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            _currentValidator.TimePeriod = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDLProbeValidationTime);
            _currentValidator.InitializeComponent();

            // Started elsewhere and stopped by the steel handler; if it elapses first, the state
            // receives SlagSteelTravelTimeout.
            SteelSlagTravelTimeoutTimer = new SampleTimer();
            SteelSlagTravelTimeoutTimer.NumberOfSeconds = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDLSlagSteelTravelTimeout);
            SteelSlagTravelTimeoutTimer.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            SteelSlagTravelTimeoutTimer.InitializeComponent();

            WaitForSteelLancePositionTimer = new SampleTimer();
            // Fixed at five seconds, unlike the travel timeout, which comes from configuration.
            WaitForSteelLancePositionTimer.NumberOfSeconds = 5;
            WaitForSteelLancePositionTimer.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            WaitForSteelLancePositionTimer.InitializeComponent();

            _recorder = new MeasurementRecorder();
            _recorder.PostBufferSize = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDLPostBuffering);
            _recorder.PreBufferSize = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDLPreBuffering);
            _recorder.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);            
            _recorder.Measurement = MeasurementData;
            // Records channels 0, 1 and 2; channel 2 is the same number that GetApplicationInfo
            // gives clients for the lance curve.
            _recorder.ChannelNumberToRecord = new List<int>() { 0, 1, 2 };
            _recorder.InitializeComponent();

            _propagator = new MeasurementPropagator();
            _propagator.BlueLampEnabled = BasicSetup.GetCurrentSetup().BlueLampEnabled;
            _propagator.Place = Place;
            _propagator.ChannelNumbers = new List<int>() { 0, 1, 2 };
            _propagator.InitializeComponent();

            _primaryChannelNotifier = new PlcDdlNotifier();
            // Field names are indexed by the integer value of Place, so a place that converts to 2
            // yields ".OUT_DDL_SLAG_LEVEL_DETECTED[2]" and ".OUT_SLAG_DETECT_TIME[2]".
            _primaryChannelNotifier.NotifierField = string.Format(".OUT_DDL_SLAG_LEVEL_DETECTED[{0}]", (int)Place);
            _primaryChannelNotifier.ValueField = string.Format(".OUT_SLAG_DETECT_TIME[{0}]", (int)Place);
            _primaryChannelNotifier.ChannelNumber = 1;
            _primaryChannelNotifier.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            // The primary notifier, watching channel 1, takes its evaluation type and unit from
            // the SecondChannel parameters; the secondary notifier below, watching channel 0,
            // takes the FirstChannel ones. GetApplicationInfo repeats this pairing.
            _primaryChannelNotifier.EvaluationType = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.DDLEvalTypeSecondChannel));
            _primaryChannelNotifier.Unit = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.DDLEvalUnitSecondChannel), LanguageEnum.ENG);
            // Decimals come from the evaluation link for this type, place and application type id,
            // so a missing link for that combination surfaces here during initialization.
            _primaryChannelNotifier.NumberOfDecimals = EvaluationLink.GetEvaluationLink(_primaryChannelNotifier.EvaluationType.EvaluationTypeId, Place, DdlApplication.ApplicationTypeId).NumberOfDecimals;
            _primaryChannelNotifier.DisplayPositions = displayPositions;
            _primaryChannelNotifier.InitializeComponent();

            _secondaryChannelNotifier = new PlcDdlNotifier();            
            // Same place-indexed naming as the primary notifier, but for the steel fields.
            _secondaryChannelNotifier.NotifierField = string.Format(".OUT_DDL_STEEL_LEVEL_DETECTED[{0}]", (int)Place);
            _secondaryChannelNotifier.ValueField = string.Format(".OUT_STEEL_DETECT_TIME[{0}]", (int)Place);
            _secondaryChannelNotifier.EvaluationType = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.DDLEvalTypeFirstChannel));
            _secondaryChannelNotifier.Unit = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.DDLEvalUnitFirstChannel), LanguageEnum.ENG);
            _secondaryChannelNotifier.ChannelNumber = 0;
            _secondaryChannelNotifier.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            _secondaryChannelNotifier.NumberOfDecimals = EvaluationLink.GetEvaluationLink(_secondaryChannelNotifier.EvaluationType.EvaluationTypeId, Place, DdlApplication.ApplicationTypeId).NumberOfDecimals;
            _secondaryChannelNotifier.DisplayPositions = displayPositions;
            _secondaryChannelNotifier.InitializeComponent();

            _observer = new CurrentBasedChannelObserver();
            // Uses the same lower current limit as the validator; when the observed current
            // indicates an open channel, ChannelOpen fires and the state receives WireBreak.
            _observer.ChannelNumber = (int)SpecialChannel.Steel;
            _observer.DetectDebounce = 3;
            _observer.MinimumValidCurrent = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDL_IQ_LL);
            _observer.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            _observer.InitializeComponent();

            // Formulas are chosen by the configured formula id for this place; EvaluatedResults is
            // filled by the detection handlers, not by the component chain.
            Calculator = new PostCalculator();
            Calculator.Formulas = SystemConfigurator.Instance.GetFormulas(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.DDLApplicationFormulaId), Place);
            Calculator.DisplayPositions = displayPositions;
            Calculator.Place = Place;
            Calculator.Initialize();

            // Evaluation types and units are looked up by fixed names and abbreviations;
            // GetApplicationInfo performs the same lookups, so the names must stay identical in
            // both places.
            EvaluationTypeEntity slagLancePosition = EvaluationTypeEntity.SelectByName("SLG_LP", null);
            EvaluationTypeEntity steelLancePosition = EvaluationTypeEntity.SelectByName("STL_LP", null);
            Unit lancePositionUnit = Unit.GetUnitByAbbreviation("Pos", LanguageEnum.ENG);
            EvaluationTypeEntity slagDelay = EvaluationTypeEntity.SelectByName("SLG_DL", null);
            EvaluationTypeEntity steelDelay = EvaluationTypeEntity.SelectByName("STL_DL", null);
            Unit timeUnit = Unit.GetUnitByAbbreviation("ms", LanguageEnum.ENG);

            // Both lance detectors read one PLC buffer chosen by place: Place1 uses
            // ".Place1LancePositions", and every other place, Simulation included, uses
            // ".Place2LancePositions".
            SlagLanceInputDetector = new LanceInputDetector()
            {
                LanceInputBufferVariableName = Place == Places.Place1 ? ".Place1LancePositions" : ".Place2LancePositions",
                EvaluationType = slagLancePosition, 
                Unit = lancePositionUnit, 
                DisplayPositions = displayPositions, 
                NumberOfDecimals = EvaluationLink.GetEvaluationLink(slagLancePosition.EvaluationTypeId, Place, DdlApplication.ApplicationTypeId).NumberOfDecimals,
                ChannelNumber = (int)SpecialChannel.Slag
            };
            SlagLanceInputDetector.InitializeComponent();

            SteelLanceInputDetector = new LanceInputDetector()
            {
                LanceInputBufferVariableName = Place == Places.Place1 ? ".Place1LancePositions" : ".Place2LancePositions",
                EvaluationType = steelLancePosition,
                Unit = lancePositionUnit,
                DisplayPositions = displayPositions,
                NumberOfDecimals = EvaluationLink.GetEvaluationLink(steelLancePosition.EvaluationTypeId, Place, DdlApplication.ApplicationTypeId).NumberOfDecimals,
                ChannelNumber = (int)SpecialChannel.Steel
            };
            SteelLanceInputDetector.InitializeComponent();

            // Delays are reported in the unit found by the "ms" abbreviation with no decimals;
            // each delay detector gets its two timestamps from ExternalEventOccured.
            SlagDelayDetector = new TimeDelayDetector()
            {
                EvaluationType = slagDelay, 
                Unit = timeUnit,                 
                DisplayPositions = displayPositions,
                NumberOfDecimals = 0,
                ChannelNumber = (int)SpecialChannel.Slag
            };
            SlagDelayDetector.InitializeComponent();

            SteelDelayDetector = new TimeDelayDetector()
            {
                EvaluationType = steelDelay,
                Unit = timeUnit,
                DisplayPositions = displayPositions,
                NumberOfDecimals = 0,
                ChannelNumber = (int)SpecialChannel.Steel
            };
            SteelDelayDetector.InitializeComponent();

            // Must run after all components above are created, because both the chain setup and
            // the event subscriptions dereference each of them.
            InitializeComponentEventCoupling();

            // The simulation place records no parameter-set or place-config-set ids in the
            // measurement data.
            if (Place != Places.Simulation)
            {
                MeasurementData.UsedParamSetId = SystemConfigurator.Instance.GetCurrentParamSetId(Place);
                MeasurementData.UsedPlaceConfigSetId = SystemConfigurator.Instance.GetCurrentPlaceConfigSetId(Place);
            }

            // The initial state is created only after every component it can reach through this
            // application's properties is built and wired.
            _state = new ReadyToMeasure(this);
        }

        private void InitializeComponentEventCoupling()
        {
            // Thirteen components are passed to the base class chain; the post-calculator is not
            // among them and is fed directly by the handlers below.
            PrepareComponentChain(_indexer, _recorder, _propagator, _primaryChannelNotifier, _secondaryChannelNotifier, _currentValidator, _observer, SteelSlagTravelTimeoutTimer, WaitForSteelLancePositionTimer, SlagLanceInputDetector, SteelLanceInputDetector, SlagDelayDetector, SteelDelayDetector);

            // The validator is deactivated before the state transition, so it is stopped whichever
            // state comes next; the probe result picks the invalid or valid transition.
            _currentValidator.CurrentValidatorDone += new CurrentValidator.CurrentValidatorDoneEventHandler((isValidProbe) =>
            {                
                _currentValidator.Deactivate();

                if (!isValidProbe)
                {
                    State = State.InvalidDdlProbeDetected();
                }
                else
                {
                    State = State.ValidDdlProbeDetected();
                }
            });

            _primaryChannelNotifier.PlcEvaluationFound += new PlcDdlNotifier.PlcEvaluationFoundEventHandler(_primaryChannelNotifier_PlcEvaluationFound);

            _secondaryChannelNotifier.PlcEvaluationFound += new PlcDdlNotifier.PlcEvaluationFoundEventHandler(_secondaryChannelNotifier_PlcEvaluationFound);

            // Elapses only if the steel handler has not deactivated it in time.
            SteelSlagTravelTimeoutTimer.SampleTimerElapsed += new SampleTimer.SampleTimerElapsedEventHandler(() =>
            {
                State = State.SlagSteelTravelTimeout();
            });

            // Activated by the steel handler once steel is found during a measurement; if five
            // seconds pass, the state receives DetectLancePositionTimeout.
            WaitForSteelLancePositionTimer.SampleTimerElapsed += new SampleTimer.SampleTimerElapsedEventHandler(() =>
            {
                State = State.DetectLancePositionTimeout();
            });

            // The recorder stops itself before the state learns that post-buffering is done, so no
            // further samples are recorded.
            _recorder.MeasurementEnd += new MeasurementRecorder.MeasurementEndEventHandler(() =>
            {
                _recorder.Deactivate();
                State = State.PostBufferingDone();
            });

            _observer.ChannelOpen += new ChannelObserverBase.ChannelOpenEventHandler(() =>
            {
                State = State.WireBreak();
            });

            // A slag lance position is recorded, sent to clients and queued for post-calculation
            // without a state change.
            SlagLanceInputDetector.LancePositionFound += new LanceInputDetector.LancePositionFoundEventHandler((result) =>
            {
                Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                Propagator.SendEvaluatedResult(result);
                Calculator.EvaluatedResults.Add(result);
            });

            // Unlike the slag lance handler, a steel lance position also moves the state on
            // through SteelLevelDetected.
            SteelLanceInputDetector.LancePositionFound += new LanceInputDetector.LancePositionFoundEventHandler((result) =>
            {
                Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                Propagator.SendEvaluatedResult(result);
                Calculator.EvaluatedResults.Add(result);
                State = State.SteelLevelDetected();
            });

            // Each delay detector deactivates on its first result, so it reports one delay per
            // activation.
            SlagDelayDetector.TimeDelayFound += new TimeDelayDetector.TimeDelayFoundEventHandler((result) =>
                {
                    SlagDelayDetector.Deactivate();
                    Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                    Propagator.SendEvaluatedResult(result);
                    Calculator.EvaluatedResults.Add(result);
                });
            
            SteelDelayDetector.TimeDelayFound += new TimeDelayDetector.TimeDelayFoundEventHandler((result) =>
                {
                    SteelDelayDetector.Deactivate();
                    Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                    Propagator.SendEvaluatedResult(result);
                    Calculator.EvaluatedResults.Add(result);
                });

        }

        /// <summary>
        /// The PLC handler is removed and the notifier deactivated first, so one steel detection is
        /// handled once. Only after a slag detection has set MeasurementStarted does it stop the
        /// travel timeout, start the five-second lance wait, and store, send and queue the result.
        /// </summary>
        private void _secondaryChannelNotifier_PlcEvaluationFound(EvaluatedResult result, Sample triggerSample)
        {
            _secondaryChannelNotifier.RemovePlcHandler();
            _secondaryChannelNotifier.Deactivate();

            if (MeasurementStarted)
            {
                SteelSlagTravelTimeoutTimer.Deactivate();
                WaitForSteelLancePositionTimer.Activate();
                _calculator.EvaluatedResults.Add(result);                
                MeasurementData.AddEvaluatedResultToChannel(result.ChannelNumber, result);

                Propagator.SendEvaluatedResult(result);
                // result.Value is treated as a tick count of 100 ns units: for example, 10,000,000
                // converts to one second after DateTime's zero point. The lance detector uses this
                // time as its event timestamp.
                SteelLanceInputDetector.EventTimeStamp = new DateTime(Convert.ToInt64(result.Value));
                SteelLanceInputDetector.Activate();                
            }
            else
            {
                // Without an earlier slag detection, the steel result is neither stored nor sent.
                State.SteelLevelDetected();
            }
        }

        /// <summary>
        /// MeasurementStarted is set before anything else, so a steel detection that follows is
        /// recorded. The state moves to SlagLevelDetected before the result is stored and sent, and
        /// the slag lance detector then starts from the detection time, converted from ticks as in
        /// the steel handler.
        /// </summary>
        private void _primaryChannelNotifier_PlcEvaluationFound(EvaluatedResult result, Sample triggerSample)
        {
            MeasurementStarted = true;

            _primaryChannelNotifier.RemovePlcHandler();
            _primaryChannelNotifier.Deactivate();
            _calculator.EvaluatedResults.Add(result);
            State = State.SlagLevelDetected();

            MeasurementData.AddEvaluatedResultToChannel(result.ChannelNumber, result);
            Propagator.SendEvaluatedResult(result);  
            SlagLanceInputDetector.EventTimeStamp = new DateTime(Convert.ToInt64(result.Value));
            SlagLanceInputDetector.Activate();
        }

        public override void SendApplicationInfoToClients()
        {
            _propagator.SendApplicationInfo(GetApplicationInfo());
        }


        public override void SendRecordedMeasurementDataToClient(IMeasurementCallbackHandler client)
        {
           
        }

        /// <summary>
        /// Sets the steel channel to the level-sensor ADC type and the slag channel to the
        /// slag-contact type, both with positive burnout. It then enables the feature. Both
        /// commands run as separate statements, so the enable is sent even if the ADC configuration
        /// fails. The result is true only when both report success.
        /// </summary>
        public override bool SetApplicationAdc()
        {
            MlgOperationArgumentConfigADC setAdcArg;

            setAdcArg = new MlgOperationArgumentConfigADC()
            {
                Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>()
                {
                    new MlgOperationArgumentConfigADC.AdcConfiguration()
                    {
                        ChannelId = (int)SpecialChannel.Steel,
                        tcType = ThermoCoupleType.S,
                        scale = TemperatureScale.GS_ITS_90,
                        ChannelBurnout = Burnout.BO_Enabled_Positive,
                        adcType = AdcType.ADC_TYPE_DDL_levelsensor,
                        TempMode = (TemperatureModeEnum)(SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId),
                        CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.ColdjunctionCompensationEnabled)
                    },
                    new MlgOperationArgumentConfigADC.AdcConfiguration()
                    {
                        ChannelId = (int)SpecialChannel.Slag,
                        tcType = ThermoCoupleType.S,
                        scale = TemperatureScale.GS_ITS_90,
                        ChannelBurnout = Burnout.BO_Enabled_Positive,
                        adcType = AdcType.ADC_TYPE_DDL_slagcontact,
                        TempMode = (TemperatureModeEnum)(SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId),
                        CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.ColdjunctionCompensationEnabled)
                    }
                }
            };

            setAdcArg.Place = Place;

            MlgOperationArgumentEnableDDL enableDdlArg = new MlgOperationArgumentEnableDDL();
            enableDdlArg.Place = Place;
            enableDdlArg.EnableDDL = true;

            bool adcConfigured = MlgClientManager.Instance.Execute(setAdcArg);

            bool ddlEnabled = MlgClientManager.Instance.Execute(enableDdlArg);

            return adcConfigured && ddlEnabled;
        }

        /// <summary>
        /// Returns both channels to the default EMF ADC type with the configured burnout setting;
        /// the success flag from Execute is not used.
        /// </summary>
        public override void ResetAdc()
        {
            MlgOperationArgumentConfigADC setAdcArg = new MlgOperationArgumentConfigADC()
            {
                Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>()
                {
                    new MlgOperationArgumentConfigADC.AdcConfiguration()
                    {
                        ChannelId = (int)SpecialChannel.Steel,
                        tcType = ThermoCoupleType.S,
                        scale = TemperatureScale.GS_ITS_90,
                        ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.Burnout),
                        adcType = AdcType.ADC_TYPE_EMF_default,
                        TempMode = (TemperatureModeEnum)(SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId),
                        CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.ColdjunctionCompensationEnabled)
                    },
                    new MlgOperationArgumentConfigADC.AdcConfiguration()
                    {
                        ChannelId = (int)SpecialChannel.Slag,
                        tcType = ThermoCoupleType.S,
                        scale = TemperatureScale.GS_ITS_90,
                        ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.Burnout),
                        adcType = AdcType.ADC_TYPE_EMF_default,
                        TempMode = (TemperatureModeEnum)(SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId),
                        CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.ColdjunctionCompensationEnabled)
                    }
                }
            };

            setAdcArg.Place = Place;

            MlgClientManager.Instance.Execute(setAdcArg);
        }

        /// <summary>
        /// The transition runs at most once: it needs a state, an unfinished application and no
        /// earlier abort, and ApplicationAborted is set before transitioning so a repeated call
        /// does nothing. Unlike DataAcquisitionStopped, it applies to any current state.
        /// </summary>
        public override void AbortApplication(ErrorCode errorCode)
        {
           
            if (this.State != null && ApplicationIsDone == false && ApplicationAborted == false)
            {
                ApplicationAborted = true;

                MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} AbortApplication in {1}", Place, this.ToString()), CategorySource.Controller, TraceEventType.Information, PriorityFilter.VeryLow);

                this.State = this.State.DataAquisitionStopped();
            }

        }

        /// <summary>
        /// Channels are added in this order: steel on the left axis, then the lance channel 2 and
        /// slag on the right. AvailableResults and ScoreboardResults are filled only from
        /// application details with this application's type id.
        /// </summary>
        private ApplicationInfo GetApplicationInfo()
        {
            ApplicationInfo applicationInfo = new ApplicationInfo();

            applicationInfo.ApplicationName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.DDLDisplayName);
            applicationInfo.ProbeType = Probe;
            applicationInfo.XAxisFormat = "0";
            applicationInfo.XAxisMinLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDLMinXAxis);
            applicationInfo.XAxisMaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDLMaxXAxis);
            applicationInfo.HeatNumber = MeasurementData.HeatNumber;
            applicationInfo.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);

            applicationInfo.Channels.Add(new ChannelInfo()
            {
                AxisType = ChannelAxisType.Left,
                ChannelNumber = (int)SpecialChannel.Steel,
                DisplayName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.DDLPrimaryChannelName),
                Format = "0.0",
                MaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDLPrimaryChannelMaxAxis),
                MinLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDLPrimaryChannelMinAxis),
                UnitName = SystemConfigurator.Instance.GetParameterValue<string>(Place,ParameterName.DDLPrimaryChannelUnit)
            });

            Communication[] communicationSettings = SystemConfigurator.Instance.CurrentCommunicationSettings.ToArray();
            bool lanceDisplay = SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.VisualizeLancePositionCurve);

            // Whether clients draw the lance curve depends on the place, the current communication
            // settings and the configured display flag together.
            applicationInfo.VisualizeLancePositionCurve = ApplicationInfo.ShouldVisualizeLancePositionCurve(Place, communicationSettings, lanceDisplay);

            applicationInfo.Channels.Add(new ChannelInfo()
            {
                AxisType = ChannelAxisType.Right,
                ChannelNumber = 2, //We don't have lance position channel as part of the Service, but as we have to display it in the GUI somehow, we add it the GUI specific way. 
                DisplayName = "Lance",
                Format = "0.0",
                MaxLevel = MaxValidLancePosition,
                MinLevel = MinValidLancePosition,
                UnitName = ""
            });

            applicationInfo.Channels.Add(new ChannelInfo()
            {
                AxisType = ChannelAxisType.Right,
                ChannelNumber = (int)SpecialChannel.Slag,
                DisplayName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.DDLSecondaryChannelName),
                Format = "0.0",
                MaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDLSecondaryChannelMaxAxis),
                MinLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.DDLSecondaryChannelMinAxis),
                UnitName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.DDLSecondaryChannelUnit)
            });

            //available results from post calculation
            List<Formula> postCalcFormulas = SystemConfigurator.Instance.GetFormulas(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.DDLApplicationFormulaId), Place);
            EvaluationTypeEntity unitPosition = null;
            EvaluationTypeEntity slagDelay = null;

            Unit unitPositionUnit = null;
            Unit unitDelayUnit = null;

            EvaluationTypeEntity slagLancePosition = EvaluationTypeEntity.SelectByName("SLG_LP", null);
            EvaluationTypeEntity steelLancePosition = EvaluationTypeEntity.SelectByName("STL_LP", null);
            Unit lancePositionUnit = Unit.GetUnitByAbbreviation("Pos", LanguageEnum.ENG);
            EvaluationTypeEntity slagDelayMeasurement = EvaluationTypeEntity.SelectByName("SLG_DL", null);
            EvaluationTypeEntity steelDelayMeasurement = EvaluationTypeEntity.SelectByName("STL_DL", null);
            Unit timeUnit = Unit.GetUnitByAbbreviation("ms", LanguageEnum.ENG);
            using (var manager = new DataManager())
            {      
                // One DataManager serves all four lookups; the SecondChannel pair matches the
                // primary notifier and the FirstChannel pair matches the secondary notifier.
                unitPosition = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.DDLEvalTypeSecondChannel), manager);
                slagDelay = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.DDLEvalTypeFirstChannel), manager);

                unitPositionUnit = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.DDLEvalUnitSecondChannel), LanguageEnum.ENG, manager);
                unitDelayUnit = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.DDLEvalUnitFirstChannel), LanguageEnum.ENG, manager);
            }


            foreach (ApplicationDetails applicationDetail in SystemConfigurator.Instance.GetCurrentApplicationDetails()[Place])
            {
                if (applicationDetail.ApplicationTypeId == DdlApplication.ApplicationTypeId)
                {
                    // Maps each result type to the unit shown with it. A collection initializer
                    // calls Add, so if any lookup returned null or two keys compare equal under
                    // EvaluationTypeEntity's equality, this throws.
                    Dictionary<EvaluationTypeEntity, Unit> evaluationTypeAndUnitDictionary = new Dictionary<EvaluationTypeEntity, Unit>()
                    {
                        {unitPosition, unitPositionUnit},
                        {slagDelay, unitDelayUnit},
                        {slagLancePosition,lancePositionUnit},
                        {steelLancePosition,lancePositionUnit},
                        {slagDelayMeasurement,timeUnit},
                        {steelDelayMeasurement,timeUnit}
                    };

                    // If several application details match, each iteration overwrites the lists
                    // and the last match wins; if none match, both lists keep ApplicationInfo's
                    // defaults.
                    applicationInfo.AvailableResults = GetAvailableResultsList(applicationDetail.ModelAppDisplay.DisplayValues, postCalcFormulas, evaluationTypeAndUnitDictionary);

                    applicationInfo.ScoreboardResults = GetScoreboardDisplayResultsList(DdlApplication.ApplicationTypeId, applicationDetail.ModelAppRemoteDisplay.ScoreboardEvaluationLinks.ToList(), postCalcFormulas, evaluationTypeAndUnitDictionary);
                }

            }
            return applicationInfo;
        }

        /// <summary>
        /// Only stores both sample buffers on the measurement data; nothing else reacts to them
        /// here.
        /// </summary>
        public override void ProbeDetectionBufferArrived(List<InstrumentSample> samplesBeforeDetection, List<InstrumentSample> samplesAfterDetection)    
        {
            MeasurementData.SamplesBufferAfterProbeDetection = samplesAfterDetection;
            MeasurementData.SamplesBufferBeforeProbeDetection = samplesBeforeDetection;
        }

        /// <summary>
        /// Only slag and steel events are handled; any other event type is ignored.
        /// </summary>
        public override void ExternalEventOccured(ExternalEvent occuredEvent)
        {
            switch (occuredEvent.EventType)
            {
                case ExternalEventType.DDL_Slag:

                    // Reports the slag detection to the primary notifier with the event time, then
                    // gives the slag delay detector that time and the DIO time as its two
                    // timestamps.
                    _primaryChannelNotifier.NotificationFoundExternally(occuredEvent.Timestamp);
                    SlagDelayDetector.FirstTimeStamp = occuredEvent.Timestamp;
                    // CustomInformation is read through dynamic binding, so TimeStampDIO is
                    // resolved only at run time and a missing member throws a runtime binder
                    // exception instead of failing to compile.
                    SlagDelayDetector.SecondTimeStamp = ((dynamic)occuredEvent.CustomInformation).TimeStampDIO;
                    break;
                case ExternalEventType.DDL_Steel:
                    
                    // Mirrors the slag case for steel: the secondary notifier and steel delay
                    // detector receive the event time and the DIO time.
                    _secondaryChannelNotifier.NotificationFoundExternally(occuredEvent.Timestamp);
                    SteelDelayDetector.FirstTimeStamp = occuredEvent.Timestamp;
                    SteelDelayDetector.SecondTimeStamp = ((dynamic)occuredEvent.CustomInformation).TimeStampDIO;
                    break;
            }
        }
    }
}
