/*
 * Runs one SLAC measurement at a place. It configures two ADC channels: the probe voltage on
 * channel 0 and the short-circuit voltage on channel 1. It then builds a fixed chain of
 * sample-processing components from SystemConfigurator parameters and drives a SlacState state
 * machine from the events those components raise. InitializeComponents creates the components, the
 * Analysis.Flow trackers, the chain and the event handlers, and enters ReadyToMeasureState. The
 * mode and the maximum measurement time must be set first, and ValidateParameters rejects them
 * when they are not. The volatile _wirebreakDetected flag is shared by the observer and analyzer
 * handlers, so after a break or abort no later EvaluationFound result is accepted.
 */
namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Application
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using Cynerix.MultilabGlobal.Clients.Classes;
    using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Components;
    using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State;
    using Cynerix.MultilabGlobal.Service.Components;
    using Cynerix.MultilabGlobal.Service.DataEngine;
    using Cynerix.MultilabGlobal.Service.General.Application;
    using Cynerix.MultilabGlobal.Service.General.Argument;
    using Cynerix.MultilabGlobal.Service.General.Channel;
    using Cynerix.MultilabGlobal.Service.General.Component;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Service.General.Exception;
    using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
    using Cynerix.MultilabGlobal.Service.General.Instrument;
    using Cynerix.MultilabGlobal.Service.General.Interface;
    using Cynerix.MultilabGlobal.Service.General.Lamp;
    using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Service.General.Result;
    using Cynerix.MultilabGlobal.Service.General.State;
    using Cynerix.MultilabGlobal.Service.General.Utils;
    using Cynerix.iM2.Logging;

    /// <summary> The SLAC application.</summary>
    public class SlacApplication : ApplicationBase
    {
        #region Constants

        /// <summary> The channel number. </summary>
        public const int ChannelNumber = 0;

        /// <summary> The open channel number.</summary>
        public const int OpenChannelNumber = 1;

        /// <summary> The application identifier.</summary>
        private const int ApplicationTypeId = 3;

        /// <summary>
        /// Added to the analyzer's EvalDelayTime to form its WaitTime. For example, an evaluation
        /// delay of 2 s gives a wait time of 2.5 s.
        /// </summary>
        private const double WAIT_DELAY_SECONDS = 0.5;

        private const int US_FILTER_DEBOUNCE = 3;

        /// <summary>
        /// Passed as InclinePercentage to the Europe start detector only. The Usa detector is
        /// configured with absolute start thresholds instead.
        /// </summary>
        private const int EURO_STARTDETECTION_THRESHOLD_PERCENTAGE = 75;

        #endregion

        #region Fields

        /// <summary> The mode.</summary>
        private SlacMode _mode;

        /// <summary> The state.</summary>
        private SlacState _state;

        /// <summary> true to enable, false to disable the filtering.</summary>
        private bool _enableFiltering;

        /// <summary> true to enable, false to disable the average filtering.</summary>
        private bool _enableAverageFiltering;

        /// <summary> true to show, false to hide the green light during measurement.</summary>
        private bool _showGreenLightDuringMeasurement;

        /// <summary> The maximum slac measurement time.</summary>
        private double _maxSlacMeasurementTime;

        /// <summary> true if wirebreak detected.</summary>
        private volatile bool _wirebreakDetected;

        /// <summary> The volatile location.</summary>
        private string _analysisLocation;

        /// <summary> The short circuit channel observer.</summary>
        private VoltageBasedChannelObserver _shortCircuitChannelObserver;

        /// <summary> The start delay timer.</summary>
        private SampleTimer _startDelayTimer;

        #endregion

        /// <summary> Initializes a new instance of the <see cref="SlacApplication"/> class.</summary>
        /// <param name="place"> The place.</param>
        /// <param name="heatNumber"> The heat number.</param>
        /// <param name="analysisLocation"> (optional) the volatile location.</param>
        public SlacApplication(Places place, string heatNumber, string analysisLocation = null)
            : base(place)
        {
            // NaN marks the maximum measurement time as not yet set. ValidateParameters throws
            // until the MaxSlacMeasurementTime property has given it a real value, and
            // InitializeComponents copies this value into the maximum-time timer.
            _maxSlacMeasurementTime = double.NaN;

            // The heat number is stored on MeasurementData up front. GetApplicationInfo later
            // reads it back from here rather than from a field of its own.
            this.MeasurementData.HeatNumber = heatNumber;
            // The display name is read for this place at construction. GetApplicationInfo reads
            // the same parameter again, so both see the configuration as it stands at their own
            // time.
            this.MeasurementData.ApplicationDisplayName = SystemConfigurator.Instance.GetParameterValue<string>(
                this.Place,
                ParameterName.SlacApplicationDisplayName);

            // One Flow is created per application and shared by every Analysis tracker and by the
            // SlacAnalyzer. All of them add to the same analysis record, which StoreAnalysis ends,
            // exports and clears. A null analysis location turns off the CSV export, but frames
            // are still collected and cleared.
            this.Flow = new Analysis.Flow();
            _analysisLocation = analysisLocation;
        }

        #region Properties

        /// <summary> Gets or sets the slac mode.</summary>
        /// <value> The slac mode.</value>
        public SlacMode SlacMode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        /// <summary> Gets or sets the state.</summary>
        /// <value> The state.</value>
        public SlacState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        /// <summary> Gets or sets a value indicating whether this object enable filtering.</summary>
        /// <value> true if enable filtering, false if not.</value>
        public bool EnableFiltering
        {
            get
            {
                return _enableFiltering;
            }
            set
            {
                _enableFiltering = value;
            }
        }

        /// <summary> Gets or sets a value indicating whether this object enable average filtering.</summary>
        /// <value> true if enable average filtering, false if not.</value>
        public bool EnableAverageFiltering
        {
            get
            {
                return _enableAverageFiltering;
            }
            set
            {
                _enableAverageFiltering = value;
            }
        }

        /// <summary> Gets or sets the maximum time of the slac measurement.</summary>
        /// <value> The maximum time of the slac measurement.</value>
        public double MaxSlacMeasurementTime
        {
            get
            {
                return _maxSlacMeasurementTime;
            }
            set
            {
                _maxSlacMeasurementTime = value;
            }
        }

        /// <summary> Gets or sets a value indicating whether this object show green light during
        ///  measurement.</summary>
        /// <value> true if show green light during measurement, false if not.</value>
        public bool ShowGreenLightDuringMeasurement
        {
            get
            {
                return _showGreenLightDuringMeasurement;
            }
            set
            {
                _showGreenLightDuringMeasurement = value;
            }
        }

        #endregion

        #region Analysis

        /// <summary> Gets the flow.</summary>
        /// <value> The flow.</value>
        internal Analysis.Flow Flow { get; private set; }

        /// <summary> Gets the analysis sample begin tracker.</summary>
        /// <value> The analysis sample begin tracker.</value>
        internal Analysis.BeginTracker AnalysisSampleBeginTracker { get; private set; }

        /// <summary> Gets the analysis raw value tracker.</summary>
        /// <value> The analysis raw value tracker.</value>
        internal Analysis.RawValueTracker AnalysisRawValueTracker { get; private set; }

        /// <summary> Gets the analysis value tracker.</summary>
        /// <value> The analysis value tracker.</value>
        internal Analysis.ValueTracker AnalysisValueTracker { get; private set; }

        /// <summary> Gets the analysis start tracker.</summary>
        /// <value> The analysis start tracker.</value>
        internal Analysis.StartTracker AnalysisStartTracker { get; private set; }

        /// <summary> Gets the analysis time index tracker.</summary>
        /// <value> The analysis time index tracker.</value>
        internal Analysis.TimeIndexTracker AnalysisTimeIndexTracker { get; private set; }

        /// <summary> Gets the analysis sample end tracker.</summary>
        /// <value> The analysis sample end tracker.</value>
        internal Analysis.EndTracker AnalysisSampleEndTracker { get; private set; }

        /// <summary> Initializes the analysis.</summary>
        private void InitializeAnalysis()
        {
            // Functional
            this.AnalysisSampleBeginTracker = new Analysis.BeginTracker(this.Flow);
            // Each tracker is built on the shared Flow, then initialized and activated straight
            // away. This method needs StartDetector to exist already, because it subscribes to
            // StartDetectedOnSample. It must also run before InitializeComponentChain, which
            // places these trackers in the chain.
            this.AnalysisSampleBeginTracker.InitializeComponent();
            this.AnalysisSampleBeginTracker.Activate();

            this.AnalysisRawValueTracker = new Analysis.RawValueTracker(this.Flow);
            this.AnalysisRawValueTracker.InitializeComponent();
            this.AnalysisRawValueTracker.Activate();

            this.AnalysisValueTracker = new Analysis.ValueTracker(this.Flow);
            this.AnalysisValueTracker.InitializeComponent();
            this.AnalysisValueTracker.Activate();

            this.AnalysisTimeIndexTracker = new Analysis.TimeIndexTracker(this.Flow);
            this.AnalysisTimeIndexTracker.InitializeComponent();
            this.AnalysisTimeIndexTracker.Activate();

            this.AnalysisStartTracker = new Analysis.StartTracker(this.Flow);
            this.AnalysisStartTracker.InitializeComponent();
            this.AnalysisStartTracker.Activate();

            // Closure
            this.StartDetector.StartDetectedOnSample += sample => this.AnalysisStartTracker.TrackStart(sample);

            // The end tracker is created last, which matches its position as the final entry of
            // the component chain.
            this.AnalysisSampleEndTracker = new Analysis.EndTracker(this.Flow);
            this.AnalysisSampleEndTracker.InitializeComponent();
            this.AnalysisSampleEndTracker.Activate();
        }

        /// <summary>
        /// Finishes and persists the current analysis. When Flow holds frames, it ends the flow,
        /// exports it as CSV if an analysis location was given, and clears it for the next
        /// measurement. An empty Flow is left untouched.
        /// </summary>
        public void StoreAnalysis()
        {
            try
            {
                // With no frames there is nothing to end or export. A second call after a
                // successful first one, such as acquisition stopping and then a new set
                // activating, therefore does nothing.
                if (this.Flow.Frames.Count > 0)
                {
                    // Ending comes before the export. Clear runs only after the export has
                    // returned without throwing.
                    this.Flow.End();

                    if (_analysisLocation != null)
                    {
                        Analysis.Export.ExportToCsv(this.Flow, _analysisLocation, true);
                    }

                    this.Flow.Clear();
                }
            }
            catch (Exception e)
            {
                // Any failure is logged as a warning and not rethrown, so the acquisition-stopped
                // and new-set handlers that call this method carry on with their state
                // transitions. If the export throws, Clear is skipped and the frames stay in Flow
                // until a later call succeeds.
                MlgLogger.Instance.WriteLogEntryAssync(e, "failure persisting slac analysis", TraceEventType.Warning);
            }
        }

        #endregion

        #region Components

        /// <summary> Gets the propagator.</summary>
        /// <value> The propagator.</value>
        public MeasurementPropagator Propagator { get; private set; }

        /// <summary> Gets the start detector.</summary>
        /// <value> The start detector.</value>
        public StartDetectorBase StartDetector { get; private set; }

        /// <summary> Gets the recorder.</summary>
        /// <value> The recorder.</value>
        public MeasurementRecorder Recorder { get; private set; }

        /// <summary> Gets the indexer.</summary>
        /// <value> The indexer.</value>
        public SampleIndexer Indexer { get; private set; }

        /// <summary> Gets the slac analyzer.</summary>
        /// <value> The slac analyzer.</value>
        public SlacAnalyzer SlacAnalyzer { get; private set; }

        /// <summary> Gets the calculator.</summary>
        /// <value> The calculator.</value>
        public PostCalculator Calculator { get; private set; }

        /// <summary> Gets the maximum slac measurement timer.</summary>
        /// <value> The maximum slac measurement timer.</value>
        public SampleTimer MaxSlacMeasurementTimer { get; private set; }

        /// <summary> Gets the channel observer.</summary>
        /// <value> The channel observer.</value>
        public VoltageBasedChannelObserver ChannelObserver { get; private set; }

        /// <summary> Gets the primary sample filter.</summary>
        /// <value> The primary sample filter.</value>
        public ComponentBase PrimarySampleFilter { get; private set; }

        /// <summary> Gets the secondary sample filter.</summary>
        /// <value> The secondary sample filter.</value>
        public ComponentBase SecondarySampleFilter { get; private set; }

        /// <summary> Gets the channel observer.</summary>
        /// <value> The channel observer.</value>
        public VoltageBasedChannelObserver ShortCircuitChannelObserver
        {
            get
            {
                return _shortCircuitChannelObserver;
            }
        }

        /// <summary>
        /// Exposes the timer built in InitializeComponents from the SlacStartDelayTime parameter.
        /// Its backing field is null until that method has run.
        /// </summary>
        public SampleTimer StartDelayTimer
        {
            get
            {
                return _startDelayTimer;
            }
        }

        #endregion

        /// <summary>
        /// Rejects a configuration that cannot be run. The mode must be a defined SlacMode value,
        /// and the maximum measurement time must have been moved away from its NaN default.
        /// </summary>
        protected override void ValidateParameters()
        {
            // Enum.IsDefined catches integer values cast to SlacMode that match no declared
            // member.
            if (!Enum.IsDefined(typeof(SlacMode), _mode))
            {
                throw new NotProperlyInitializedException("Slac mode not supported");
            }

            if (double.IsNaN(_maxSlacMeasurementTime))
            {
                throw new NotProperlyInitializedException("Maximum slac measurement time needs to be set");
            }
        }

        /// <summary>
        /// Builds the chart and result description sent to clients. Axis ranges, names, units and
        /// the sample interval all come from place parameters. Only channel 0 is described,
        /// although the recorder records channel 1 as well.
        /// </summary>
        private ApplicationInfo GetApplicationInfo()
        {
            var info = new ApplicationInfo();

            info.ApplicationName = SystemConfigurator.Instance.GetParameterValue<string>(
                this.Place,
                ParameterName.SlacApplicationDisplayName);
            info.ProbeType = this.Probe;
            // X-axis labels use whole numbers, while the channel's values are formatted with one
            // decimal.
            info.XAxisFormat = "0";
            info.XAxisMinLevel = SystemConfigurator.Instance.GetParameterValue<double>(
                this.Place,
                ParameterName.SlacMinXAxisValue);
            info.XAxisMaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(
                this.Place,
                ParameterName.SlacMaxXAxisValue);
            info.HeatNumber = this.MeasurementData.HeatNumber;
            info.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(
                this.Place,
                ParameterName.SampleInterval);
            info.Channels.Add(
                new ChannelInfo
                    {
                        AxisType = ChannelAxisType.Left,
                        ChannelNumber = 0,
                        DisplayName =
                            SystemConfigurator.Instance.GetParameterValue<string>(
                                this.Place,
                                ParameterName
                                    .SlacChannelDisplayName),
                        Format = "0.0",
                        MaxLevel =
                            SystemConfigurator.Instance.GetParameterValue<double>(
                                this.Place,
                                ParameterName
                                    .SlacChannelMaxAxisValue),
                        MinLevel =
                            SystemConfigurator.Instance.GetParameterValue<double>(
                                this.Place,
                                ParameterName
                                    .SlacChannelMinAxisValue),
                        UnitName =
                            SystemConfigurator.Instance.GetParameterValue<string>(
                                this.Place,
                                ParameterName
                                    .SlacChannelUnitName)
                    });

            // Formulas are fetched with the same formula id parameter that InitializeComponents
            // uses for the PostCalculator. The result lists built here are therefore based on the
            // formulas the calculator evaluates.
            var formulas =
                SystemConfigurator.Instance.GetFormulas(
                    SystemConfigurator.Instance.GetParameterValue<int>(
                        this.Place,
                        ParameterName.SlacApplicationFormulaId), this.Place);

            // The evaluation entity and its unit are looked up inside one DataManager scope, which
            // is disposed before the results are assembled. The two variables stay usable after
            // the using block.
            EvaluationTypeEntity evaluationTypeEntity = null;
            Unit unit = null;
            using (var dataManager = new DataManager())
            {
                evaluationTypeEntity = EvaluationTypeEntity.SelectById(
                    SystemConfigurator.Instance.GetParameterValue<int>(this.Place,
                        General.Utils.ParameterName.SlacEvaluationName), dataManager);
                unit = Unit.GetUnitById(
                    SystemConfigurator.Instance.GetParameterValue<int>(this.Place,
                        General.Utils.ParameterName.SlacEvaluationUnit),
                    LanguageEnum.ENG,
                    dataManager);
            }

            // Only application details whose type id equals ApplicationTypeId contribute. If
            // several match, the last one's lists overwrite the earlier ones. If none match, this
            // method leaves AvailableResults and ScoreboardResults unset.
            foreach (var applicationDetail in SystemConfigurator.Instance.GetCurrentApplicationDetails()[this.Place])
            {
                if (applicationDetail.ApplicationTypeId == ApplicationTypeId)
                {
                    // The configured evaluation and the analyzer's three shape and noise
                    // evaluation types are all reported with the configured unit. The collection
                    // initializer adds each key, so two of these entities that compare equal would
                    // make it throw. SlacAnalyzer must already exist, so this needs
                    // InitializeComponents to have run.
                    var extendedVariables =
                        new Dictionary<EvaluationTypeEntity, Unit>
                            {
                                { evaluationTypeEntity, unit },
                                { this.SlacAnalyzer.MinShapeEvaluationType, unit },
                                { this.SlacAnalyzer.MaxShapeEvaluationType, unit },
                                { this.SlacAnalyzer.MaxNoiseEvaluationType, unit }
                            };

                    // Available results are built from this detail's display values, combined with
                    // the formulas and extended variables.
                    info.AvailableResults = this.GetAvailableResultsList(
                        applicationDetail.ModelAppDisplay.DisplayValues,
                        formulas,
                        extendedVariables);

                    // Scoreboard results come from the remote display's evaluation links for the
                    // same application type and the same formulas and variables.
                    info.ScoreboardResults = this.GetScoreboardDisplayResultsList(
                        ApplicationTypeId,
                        applicationDetail.ModelAppRemoteDisplay.ScoreboardEvaluationLinks.ToList(), formulas,
                        extendedVariables);
                }
            }

            return info;
        }

        /// <summary>
        /// Broadcasts the application info through the Propagator, which exists only after
        /// InitializeComponents. The info is rebuilt from configuration on every call.
        /// </summary>
        public override void SendApplicationInfoToClients()
        {
            this.Propagator.SendApplicationInfo(GetApplicationInfo());
        }

        /// <summary>
        /// Brings a single client up to date in a fixed order: the info first, then the started
        /// notice, then all data recorded so far in MeasurementData.
        /// </summary>
        public override void SendRecordedMeasurementDataToClient(IMeasurementCallbackHandler client)
        {
            this.Propagator.SendApplicationInfoToSpecificClient(client, GetApplicationInfo());
            this.Propagator.SendStartedToSpecificClient(client);
            this.Propagator.SendExistingDataToSpecificClient(client, this.MeasurementData);
        }

        public override void ProbeDetectionBufferArrived(
            List<InstrumentSample> samplesBeforeDetection,
            List<InstrumentSample> samplesAfterDetection)
        {
            // Both buffers captured around probe detection are kept on MeasurementData. A later
            // call replaces them.
            this.MeasurementData.SamplesBufferAfterProbeDetection = samplesAfterDetection;
            this.MeasurementData.SamplesBufferBeforeProbeDetection = samplesBeforeDetection;
        }
        #region Instrument Setting Mehtods

        /// <summary>
        /// Configures both ADC channels as type-B EMF inputs with the current temperature mode and
        /// the cold-junction setting. Usa mode turns burnout detection off, and every other mode
        /// uses positive burnout. The simulation place sends nothing and reports success.
        /// </summary>
        public override bool SetApplicationAdc()
        {
            // Channel 0 = slac probe voltage
            // Channel 1 = shortcircuit voltage
            if (this.Place != Places.Simulation)
            {
                AdcLogger.Log("Place {0} SetApplicationAdc in {1}", this.Place.ToString(), this.ToString());

                var arg = new MlgOperationArgumentConfigADC
                              {
                                  Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>
                                                       {
                                                           new MlgOperationArgumentConfigADC.AdcConfiguration
                                                               {
                                                                   // Channel 0 carries the SLAC probe voltage that the
                                                                   // filters, the start detector and the analyzer read.
                                                                   ChannelId = ChannelNumber,
                                                                   tcType = ThermoCoupleType.B,
                                                                   scale = TemperatureScale.GS_ITS_90,
                                                                   ChannelBurnout = this.SlacMode == SlacMode.Usa ? Burnout.BO_Disabled : Burnout.BO_Enabled_Positive,
                                                                   adcType = AdcType.ADC_TYPE_EMF_default,
                                                                   TempMode =
                                                                       (TemperatureModeEnum)
                                                                       SystemConfigurator.Instance.
                                                                           GetCurrentTemperatureMode().
                                                                           TemperatureModeId,
                                                                   CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(
                                                                       this.Place, ParameterName.ColdjunctionCompensationEnabled)
                                                               },
                                                               new MlgOperationArgumentConfigADC.AdcConfiguration
                                                                   {
                                                                       ChannelId = OpenChannelNumber,
                                                                       tcType = ThermoCoupleType.B,
                                                                       scale = TemperatureScale.GS_ITS_90,
                                                                       ChannelBurnout = this.SlacMode == SlacMode.Usa ? Burnout.BO_Disabled : Burnout.BO_Enabled_Positive,
                                                                       adcType = AdcType.ADC_TYPE_EMF_default,
                                                                       TempMode =
                                                                           (TemperatureModeEnum)
                                                                           SystemConfigurator.Instance.GetCurrentTemperatureMode(
                                                                               ).TemperatureModeId,
                                                                       CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(
                                                                           this.Place, ParameterName.ColdjunctionCompensationEnabled)
                                                                   }
                                                       }
                              };
                // Place and the suppression filter are set on the argument after its initializer.
                // Execute's result is returned to the caller.
                arg.Place = this.Place;
                arg.EnableSuppressionFilter = true;
                return MlgClientManager.Instance.Execute(arg);
            }

            // Simulation has no ADC to configure, so success is reported without sending anything.
            return true;
        }

        /// <summary>
        /// Returns both channels to the same configuration as SetApplicationAdc, except for
        /// burnout. Here burnout is taken from the place's Burnout parameter instead of the SLAC
        /// mode. Unlike SetApplicationAdc, the Execute result is discarded.
        /// </summary>
        public override void ResetAdc()
        {
            // Channel 0 = slac probe voltage
            // Channel 1 = shortcircuit voltage
           if (this.Place != Places.Simulation)
            {
                MlgLogger.Instance.WriteLogEntryAssync(
                        string.Format("Place {0} ResetAdc in {1}", this.Place, this.ToString()),
                        CategorySource.Application,
                        TraceEventType.Information);

                var arg = new MlgOperationArgumentConfigADC
                              {
                                  Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>
                                                       {
                                                           new MlgOperationArgumentConfigADC.AdcConfiguration
                                                               {
                                                                   // The integer Burnout parameter is cast straight to
                                                                   // the Burnout enum, and both channels use the same
                                                                   // value.
                                                                   ChannelId = ChannelNumber,
                                                                   tcType = ThermoCoupleType.B,
                                                                   scale = TemperatureScale.GS_ITS_90,
                                                                   ChannelBurnout =
                                                                       (Burnout)
                                                                       SystemConfigurator.Instance.GetParameterValue
                                                                       <int>(
                                                                           this.Place,
                                                                           ParameterName.Burnout),
                                                                   adcType = AdcType.ADC_TYPE_EMF_default,
                                                                   TempMode =
                                                                       (TemperatureModeEnum)
                                                                       SystemConfigurator.Instance.
                                                                           GetCurrentTemperatureMode().
                                                                           TemperatureModeId,
                                                                   CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(
                                                                       this.Place, ParameterName.ColdjunctionCompensationEnabled)
                                                               },
                                                               new MlgOperationArgumentConfigADC.AdcConfiguration
                                                                   {
                                                                       ChannelId = OpenChannelNumber,
                                                                       tcType = ThermoCoupleType.B,
                                                                       scale = TemperatureScale.GS_ITS_90,
                                                                       ChannelBurnout = 
                                                                           (Burnout)
                                                                           SystemConfigurator.Instance.GetParameterValue
                                                                           <int>(
                                                                               this.Place,
                                                                               ParameterName.Burnout),
                                                                       adcType = AdcType.ADC_TYPE_EMF_default,
                                                                       TempMode =
                                                                           (TemperatureModeEnum)
                                                                           SystemConfigurator.Instance.GetCurrentTemperatureMode(
                                                                               ).TemperatureModeId,
                                                                       CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(
                                                                           this.Place, ParameterName.ColdjunctionCompensationEnabled)
                                                                   }
                                                       }
                              };
                arg.Place = this.Place;
                arg.EnableSuppressionFilter = true;
                MlgClientManager.Instance.Execute(arg);
            }
        }

        #endregion

        #region Message Methods

        /// <summary>
        /// Stores the latest cold-junction and module temperatures with their timestamps on
        /// MeasurementData, converted to decimal. Each call overwrites the previous values.
        /// </summary>
        public override void ModuleAndCjcTempReceived(
            double cjcTemp,
            double cjcTimeStamp,
            double moduleTemp,
            double moduleTimeStamp)
        {
            this.MeasurementData.CjcTemp = Convert.ToDecimal(cjcTemp);
            this.MeasurementData.ModuleTemp = Convert.ToDecimal(moduleTemp);
            this.MeasurementData.CjcTimeStamp = decimal.Parse(cjcTimeStamp.ToString());
            this.MeasurementData.ModuleTimeStamp = decimal.Parse(moduleTimeStamp.ToString());
        }


        /// <summary>
        /// Persists the analysis first. Then the state handles the stop only when it is a
        /// ReadyToMeasureState; in any other state, State is not changed by this call.
        /// </summary>
        public override void DataAcquisitionStopped()
        {
            StoreAnalysis();

            if (this.State is ReadyToMeasureState)
            {
                this.State = this.State.DataAquisitionStopped();
            }
        }

        /// <summary>
        ///     Verifies if the lamps for the current state are correctly set. 
        /// </summary>
        protected override void VerifyGreenLampState()
        {
            // Only the ready state is checked. There the lamps are re-sent as green on and all
            // others off, together with the current probe type.
            if (this.State is ReadyToMeasureState)
            {
                var arg = new MlgOperationArgumentResendProbeAndLamps
                {
                    Lamps = new Lamps { Green = OnOffState.On, Blue = OnOffState.Off, Red = OnOffState.Off, HornOrBlueLamp = OnOffState.Off, Yellow = OnOffState.Off },
                    ProbeType = this.Probe
                };
                arg.Place = this.Place;
                MlgClientManager.Instance.Execute(arg);
            }
        }
        /// <summary>
        ///     Notifies the component that a set reset is requested.
        /// </summary>
        public override void NewSetActivating()
        {
            // The analysis is stored before the state reacts, so frames of the finished
            // measurement are exported before the new set takes over. The state transition happens
            // only from ReadyToMeasureState.
            StoreAnalysis();

            if (this.State is ReadyToMeasureState)
            {
                this.State = this.State.NewSetIsBeingActivate();
            }
        }

        /// <summary>
        ///     Notifies the component that the application has aborted.
        /// </summary>
        /// <param name="errorCode">The error Code.</param>
        public override void AbortApplication(ErrorCode errorCode)
        {
            // Aborting is one-shot. A finished or already aborted application ignores further
            // calls, and the flag is set before the state change, so a call re-entering from that
            // change is ignored too.
            if (!this.ApplicationIsDone && !this.ApplicationAborted)
            {
                this.ApplicationAborted = true;
                MlgLogger.Instance.WriteLogEntryAssync(
                        string.Format("Place {0} AbortApplication in {1}", this.Place, this.ToString()),
                        CategorySource.Application,
                        TraceEventType.Information);
                // The current state decides the follow-up state for this error code.
                this.State = this.State.AbortApplication(errorCode);

                // For the two out-of-range codes, if the abort left the machine outside
                // ReadyToMeasureState, PostbufferingFinished is applied at once. This is a second
                // transition that does not wait for the recorder's MeasurementEnd event.
                if (
                    !(this.State is ReadyToMeasureState)
                    && (errorCode == ErrorCode.MeasuredValueOutOfMinimumRangeStop
                        || errorCode == ErrorCode.MeasuredValueOutOfRangePreBufferNotFilled))
                {
                    this.State = this.State.PostbufferingFinished();
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds all components from the place's parameters: the maximum-time timer, the filters,
        /// the start detector, the indexer, the probe observer, the analyzer, the recorder, the
        /// propagator, the calculator, the start delay timer and the short-circuit observer. After
        /// those come the analysis trackers, the chain, the event handlers and the initial ready
        /// state, in the order their dependencies need.
        /// </summary>
        protected override void InitializeComponents()
        {
            // Display value ids of the matching application details go to both the analyzer and
            // the calculator as display positions. With no matching detail, the list stays empty.
            var displayPositions = new List<int>();

            foreach (var applicationDetail in SystemConfigurator.Instance.GetCurrentApplicationDetails()[this.Place])
            {
                if (applicationDetail.ApplicationTypeId == ApplicationTypeId)
                {
                    applicationDetail.ModelAppDisplay.DisplayValues.ForEach(
                        v => displayPositions.Add(v.ID));
                }
            }

            // The gain and burnout configuration of the default EMF ADC type supplies the valid
            // voltage range for the probe channel observer.
            var config = SystemConfigurator.Instance.GetAdcGainBurnoutConfigByType(AdcType.ADC_TYPE_EMF_default);

            // The duration is the MaxSlacMeasurementTime property, so that property must be set
            // before this method runs.
            this.MaxSlacMeasurementTimer = new SampleTimer { NumberOfSeconds = this.MaxSlacMeasurementTime };
            this.MaxSlacMeasurementTimer.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(
                this.Place,
                ParameterName.SampleInterval);
            this.MaxSlacMeasurementTimer.InitializeComponent();

            // With filtering on, the primary filter is an infinite impulse response filter on
            // channel 0 using the configured coefficient percentage. Otherwise a NullFilter takes
            // its place, so the chain has the same entries either way.
            if (this.EnableFiltering)
            {
                this.PrimarySampleFilter = new InfiniteImpulseResponseFilter();
                ((InfiniteImpulseResponseFilter)this.PrimarySampleFilter).CoëfficientPercentage =
                    SystemConfigurator.Instance.GetParameterValue<int>(
                        this.Place,
                        ParameterName.SlacFilterCoefficient);
                ((InfiniteImpulseResponseFilter)this.PrimarySampleFilter).ChannelNumber = ChannelNumber;
            }
            else
            {
                this.PrimarySampleFilter = new NullFilter();
            }

            // The secondary filter is a three-sample sliding window on channel 0 when average
            // filtering is enabled, and a NullFilter otherwise.
            if (this.EnableAverageFiltering)
            {
                this.SecondarySampleFilter = new InfiniteImpulseResponseSlidingWindow();
                ((InfiniteImpulseResponseSlidingWindow)this.SecondarySampleFilter).NumberOfSamples = 3;
                ((InfiniteImpulseResponseSlidingWindow)this.SecondarySampleFilter).ChannelNumber = ChannelNumber;
            }
            else
            {
                this.SecondarySampleFilter = new NullFilter();
            }

            // Start both components so they're ready to work.
            this.PrimarySampleFilter.InitializeComponent();
            this.SecondarySampleFilter.InitializeComponent();

            // Only the Usa and Europe modes create a start detector, and both detectors are set to
            // FireOnEnd.
            switch (this.SlacMode)
            {
                // Usa detection uses absolute minimum and maximum start thresholds and a debounce
                // count taken directly from parameters.
                case SlacMode.Usa:
                    this.StartDetector = new UsaStartDetector();
                    this.StartDetector.ChannelNumber = ChannelNumber;
                    ((UsaStartDetector)this.StartDetector).MaximumTreshold = SystemConfigurator.Instance.GetParameterValue<double>(
                        this.Place,
                        ParameterName.SlacMaximumStartValue);
                    ((UsaStartDetector)this.StartDetector).MinimumTreshold = SystemConfigurator.Instance.GetParameterValue<double>(
                        this.Place,
                        ParameterName.SlacMinimumStartValue);
                    ((UsaStartDetector)this.StartDetector).StartDebounce
                        = SystemConfigurator.Instance.GetParameterValue<int>(
                            this.Place,
                            ParameterName.SlacStartDebounce);
                    ((UsaStartDetector)this.StartDetector).FireOnEnd = true;
                    break;

                case SlacMode.Europe:
                    // Europe detection uses the 75 percent incline, a minimum slope, and a
                    // debounce converted from a window length in seconds to a sample count as
                    // ceil(window / interval). For example, a 0.5 s window at a 0.01 s interval
                    // gives 50 samples, and 0.1 s at 0.03 s gives ceil(3.33) = 4.
                    this.StartDetector = new EuropeStartDetector();
                    this.StartDetector.ChannelNumber = ChannelNumber;
                    ((EuropeStartDetector)this.StartDetector).InclinePercentage = EURO_STARTDETECTION_THRESHOLD_PERCENTAGE;
                    ((EuropeStartDetector)this.StartDetector).MinimumSlope = SystemConfigurator.Instance.GetParameterValue<double>(
                        this.Place, ParameterName.SlacMinimumSlope);
                    ((EuropeStartDetector)this.StartDetector).StartDebounce =
                        Convert.ToInt32(
                            Math.Ceiling(
                                SystemConfigurator.Instance.GetParameterValue<double>(
                                    this.Place,
                                    ParameterName.SlacStartWindowLength)
                                * (1.0
                                   / SystemConfigurator.Instance.GetParameterValue<double>(
                                       this.Place,
                                       ParameterName.SampleInterval))));
                    ((EuropeStartDetector)this.StartDetector).FireOnEnd = true;
                    break;
            }

            // The detector is initialized after its mode-specific settings are in place.
            this.StartDetector.InitializeComponent();

            // The indexer uses the same sample interval parameter as the timers, the observers and
            // the recorder.
            this.Indexer = new SampleIndexer();
            this.Indexer.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(
                this.Place,
                ParameterName.SampleInterval);
            this.Indexer.InitializeComponent();

            // The probe channel observer watches channel 0, using the configured debounce and
            // sample interval and the voltage range from the ADC configuration.
            this.ChannelObserver = new VoltageBasedChannelObserver();
            this.ChannelObserver.ChannelNumber = ChannelNumber;
            this.ChannelObserver.DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(
                this.Place,
                ParameterName.SlacChannelObserverDebounce);
            this.ChannelObserver.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(
                this.Place,
                ParameterName.SampleInterval);
            this.ChannelObserver.MaximumValidVoltage = config.MaxValidVoltage;
            this.ChannelObserver.MinimumValidVoltage = config.MinValidVoltage;
            this.ChannelObserver.InitializeComponent();

            // The analyzer shares the Flow, reads channel 0, and takes its noise, slope and shape
            // limits from parameters.
            this.SlacAnalyzer = new SlacAnalyzer(this.Flow);
            this.SlacAnalyzer.ChannelNumber = ChannelNumber;
            this.SlacAnalyzer.EvalDelayTime = TimeSpan.FromSeconds(
                SystemConfigurator.Instance.GetParameterValue<double>(
                    this.Place,
                    ParameterName.SlacApplicationEvalDelayTime));
            this.SlacAnalyzer.EvaluationQuality = EvaluatedResultQuality.QualityOne;
            this.SlacAnalyzer.EvaluationType = EvaluationTypeEntity.SelectById(
                SystemConfigurator.Instance.GetParameterValue<int>(
                    this.Place,
                    ParameterName.SlacEvaluationName));
            // These three evaluation types are looked up by name and later also used as keys in
            // the extended variables of GetApplicationInfo.
            this.SlacAnalyzer.MaxShapeEvaluationType = EvaluationTypeEntity.SelectByName("S_4", null);
            this.SlacAnalyzer.MaxNoiseEvaluationType = EvaluationTypeEntity.SelectByName("S_5", null);
            this.SlacAnalyzer.MinShapeEvaluationType = EvaluationTypeEntity.SelectByName("S_6", null);
            this.SlacAnalyzer.MaximumNoise =
                SystemConfigurator.Instance.GetParameterValue<double>(
                    this.Place,
                    ParameterName.SlacMaximumNoise);
            this.SlacAnalyzer.MaximumSlope =
                SystemConfigurator.Instance.GetParameterValue<double>(
                    this.Place,
                    ParameterName.SlacMaximumSlope);
            this.SlacAnalyzer.MinimumShape =
                SystemConfigurator.Instance.GetParameterValue<double>(
                    this.Place,
                    ParameterName.SlacMinimumShape);
            this.SlacAnalyzer.MaximumShape =
                SystemConfigurator.Instance.GetParameterValue<double>(
                    this.Place,
                    ParameterName.SlacMaximumShape);
            // Samples per second, rounded up. An interval of 0.01 s gives 100, and an interval of
            // 0.003 s gives ceil(333.3) = 334.
            this.SlacAnalyzer.SampleRate = Convert.ToInt32(
                Math.Ceiling(
                    1.0
                    / SystemConfigurator.Instance.GetParameterValue<double>(
                        this.Place,
                        ParameterName.SampleInterval)));
            this.SlacAnalyzer.Unit = Unit.GetUnitById(
                SystemConfigurator.Instance.GetParameterValue<int>(
                    this.Place,
                    ParameterName.SlacEvaluationUnit),
                LanguageEnum.ENG);
            this.SlacAnalyzer.DisplayPositions = displayPositions;
            // The number of decimals comes from the evaluation link of the configured evaluation
            // type for this place and application type.
            this.SlacAnalyzer.NumberOfDecimals =
                EvaluationLink.GetEvaluationLink(
                    this.SlacAnalyzer.EvaluationType.EvaluationTypeId,
                    this.Place,
                    ApplicationTypeId).NumberOfDecimals;
            // The wait time is the evaluation delay plus WAIT_DELAY_SECONDS, so a delay of 2 s
            // gives 2.5 s.
            this.SlacAnalyzer.WaitTime = TimeSpan.FromSeconds(this.SlacAnalyzer.EvalDelayTime.TotalSeconds + WAIT_DELAY_SECONDS);
            this.SlacAnalyzer.InitializeComponent();

            // The recorder writes into MeasurementData itself, with pre- and post-buffer sizes
            // from parameters. It records channel 0 and channel 1, whereas the propagator forwards
            // only channel 0.
            this.Recorder = new MeasurementRecorder();
            this.Recorder.Measurement = this.MeasurementData;
            this.Recorder.PostBufferSize =
                SystemConfigurator.Instance.GetParameterValue<double>(
                    this.Place,
                    ParameterName.SlacPostbufferSize);
            this.Recorder.PreBufferSize =
                SystemConfigurator.Instance.GetParameterValue<double>(
                    this.Place,
                    ParameterName.SlacPrebufferSize);
            this.Recorder.SampleInterval =
                SystemConfigurator.Instance.GetParameterValue<double>(
                    this.Place,
                    ParameterName.SampleInterval);
            this.Recorder.ChannelNumberToRecord = new List<int> { ChannelNumber, OpenChannelNumber };
            this.Recorder.InitializeComponent();

            // Whether the blue lamp is used comes from the current basic setup.
            this.Propagator = new MeasurementPropagator();
            this.Propagator.BlueLampEnabled = BasicSetup.GetCurrentSetup().BlueLampEnabled;
            this.Propagator.Place = this.Place;
            this.Propagator.ChannelNumbers = new List<int> { ChannelNumber };
            this.Propagator.InitializeComponent();

            // The calculator's formulas come from the same formula id as in GetApplicationInfo.
            // Its EvaluatedResults list is filled by the analyzer's result handlers.
            this.Calculator = new PostCalculator();
            this.Calculator.Formulas =
                SystemConfigurator.Instance.GetFormulas(
                    SystemConfigurator.Instance.GetParameterValue<int>(
                        this.Place,
                        ParameterName.SlacApplicationFormulaId), this.Place);
            this.Calculator.DisplayPositions = displayPositions;
            this.Calculator.Place = this.Place;
            this.Calculator.Initialize();

            // The start delay timer runs for SlacStartDelayTime seconds at the sample interval.
            // Its elapsed event advances the state with StartDelayExpired.
            this._startDelayTimer = new SampleTimer { NumberOfSeconds = SystemConfigurator.Instance.GetParameterValue<double>(
                    this.Place,
                    ParameterName.SlacStartDelayTime) };
            this.StartDelayTimer.SampleInterval =
                SystemConfigurator.Instance.GetParameterValue<double>(
                    this.Place,
                    ParameterName.SampleInterval);
            this.StartDelayTimer.InitializeComponent();

            // The short-circuit observer watches channel 1 with the same debounce as the probe
            // observer, but with a one-sided valid range that depends on the mode.
            this._shortCircuitChannelObserver = new VoltageBasedChannelObserver();
            this._shortCircuitChannelObserver.ChannelNumber = OpenChannelNumber;
            this._shortCircuitChannelObserver.DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(
                this.Place,
                ParameterName.SlacChannelObserverDebounce);
            this._shortCircuitChannelObserver.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(
                this.Place,
                ParameterName.SampleInterval);
            // Europe bounds the voltage only from below, and Usa only from above. With
            // ShortCircuitMaximumVoltage at 0.2, Europe's range is -0.2 up to double.MaxValue, and
            // Usa's is double.MinValue up to 0.2.
            if (this.SlacMode == SlacMode.Europe)
            {
                this._shortCircuitChannelObserver.MinimumValidVoltage =
                    -SystemConfigurator.Instance.GetParameterValue<double>(
                        this.Place,
                        ParameterName.ShortCircuitMaximumVoltage);
                this._shortCircuitChannelObserver.MaximumValidVoltage = double.MaxValue;
            }
            else
            {
                this._shortCircuitChannelObserver.MaximumValidVoltage =
                    SystemConfigurator.Instance.GetParameterValue<double>(
                        this.Place,
                        ParameterName.ShortCircuitMaximumVoltage);
                this._shortCircuitChannelObserver.MinimumValidVoltage = double.MinValue;
            }
            this._shortCircuitChannelObserver.InitializeComponent();

            // The analysis trackers need StartDetector and must exist before the chain that lists
            // them. The handlers are wired before the first state is set.
            this.InitializeAnalysis();
            this.InitializeComponentChain();
            this.InitializeStateMachine();

            // Each initialization puts the application back in ReadyToMeasureState.
            this.State = new ReadyToMeasureState(this);

            // The parameter set and place configuration set ids are recorded only outside
            // simulation.
            if (this.Place != Places.Simulation)
            {
                this.MeasurementData.UsedParamSetId = SystemConfigurator.Instance.GetCurrentParamSetId(
                    this.Place);
                this.MeasurementData.UsedPlaceConfigSetId = SystemConfigurator.Instance.GetCurrentPlaceConfigSetId(
                    this.Place);
            }
        }

        /// <summary>
        /// Gives the chain its fixed order. Both channel observers come first, then the raw value
        /// tracker ahead of the two filters and the value tracker after them. Next come the start
        /// delay, start detection, the maximum-time timer, indexing, recording, propagation and
        /// analysis, with the end tracker last. Disabled filters still occupy their slots as
        /// NullFilter instances.
        /// </summary>
        private void InitializeComponentChain()
        {
            // Functional
            this.PrepareComponentChain(new IComponentBase[]
                {
                   this.ChannelObserver,
                   this.ShortCircuitChannelObserver,
                   this.AnalysisSampleBeginTracker,
                   this.AnalysisRawValueTracker,
                   this.PrimarySampleFilter,
                   this.SecondarySampleFilter,
                   this.AnalysisValueTracker,
                   this.StartDelayTimer,
                   this.StartDetector,
                   this.AnalysisStartTracker,
                   this.MaxSlacMeasurementTimer,
                   this.Indexer,
                   this.Recorder,
                   this.AnalysisTimeIndexTracker,
                   this.Propagator,
                   this.SlacAnalyzer,
                   this.AnalysisSampleEndTracker
                });
        }

        /// <summary>
        /// Connects component events to the state machine. Each state-changing handler replaces
        /// State with the result of a transition on the current state. Most handlers first
        /// deactivate the component that raised the event.
        /// </summary>
        private void InitializeStateMachine()
        {
            // StartDetector StartDetected
            this.StartDetector.StartDetected += detected =>
                {
                    // Start detection is one-shot: the detector is deactivated before the state is
                    // told that a start was found.
                    this.StartDetector.Deactivate();
                    this.State = this.State.StartDetected();
                };

            // When the start delay elapses, the timer is deactivated and the state advances with
            // StartDelayExpired.
            this.StartDelayTimer.SampleTimerElapsed += () =>
                {
                    this.StartDelayTimer.Deactivate();
                    this.State = this.State.StartDelayExpired();
                };

            // MaxSlacMeasurementTimer SampleTimerElapsed
            this.MaxSlacMeasurementTimer.SampleTimerElapsed += () =>
                {
                    // At the maximum measurement time, both the timer and the analyzer are
                    // stopped. The state is told the timer expired only if the analyzer has no
                    // evaluated result yet.
                    this.MaxSlacMeasurementTimer.Deactivate();
                    this.SlacAnalyzer.Deactivate();

                    // Blink Lights
                    if (this.SlacAnalyzer.EvaluatedResult == null)
                    {
                        this.State = this.State.MaximumMeasurementTimerExpired();
                    }
            };

            // An analyzer abort is treated as a wire break. The flag makes this transition happen
            // at most once, and it is skipped when a channel observer has already reported a
            // break.
            this.SlacAnalyzer.Aborted += () =>
                {
                    //Wirebreak detected
                    if (!_wirebreakDetected)
                    {
                        _wirebreakDetected = true;
                        this.State = this.State.EvaluationDetectionAborted();
                    }
                };

            // SlacAnalyzer EvaluationFound
            this.SlacAnalyzer.EvaluationFound += (sender, result) =>
                {
                    // The analyzer is deactivated on its first evaluation. A result is accepted
                    // only if it has QualityOne and no wire break was seen; it then goes to the
                    // recorder, the calculator and the clients before the state moves on. Any
                    // other result is dropped and State stays as it is.
                    sender.Deactivate();
                    // quality === 'Gut'
                    if (result.Quality == EvaluatedResultQuality.QualityOne && !_wirebreakDetected)
                    {
                        this.Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                        this.Calculator.EvaluatedResults.Add(result);
                        this.Propagator.SendEvaluatedResult(result);
                        this.State = this.State.EvaluationFound();
                    }
                };

                // Measured points go to the recorder, the calculator and the clients with no
                // quality or wire-break check and no state change.
                this.SlacAnalyzer.MeasuredPointFound += result =>
                {
                    this.Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                    this.Calculator.EvaluatedResults.Add(result);
                    this.Propagator.SendEvaluatedResult(result);
                };

            // ChannelObserver ChannelOpen
            this.ChannelObserver.ChannelOpen += () =>
                {
                    // A probe channel break sets the shared flag first, so a later analyzer abort
                    // or evaluation is not acted on. It then stops the observer and reports
                    // WireBreak.
                    _wirebreakDetected = true;
                    this.ChannelObserver.Deactivate();
                    this.State = this.State.WireBreak();
                };

            // An event from the short-circuit observer on channel 1 is handled the same way as a
            // probe wire break.
            this.ShortCircuitChannelObserver.ChannelOpen += () =>
                {
                    _wirebreakDetected = true;
                    this.ShortCircuitChannelObserver.Deactivate();
                    this.State = this.State.WireBreak();
                };

            // When the recorder raises MeasurementEnd, the state receives PostbufferingFinished.
            // AbortApplication can also make this transition directly for the out-of-range error
            // codes.
            this.Recorder.MeasurementEnd += () => this.State = this.State.PostbufferingFinished();
        }

        /// <summary>
        /// External events do not change this application's state or components.
        /// </summary>
        public override void ExternalEventOccured(ExternalEvent occuredEvent)
        {
            
        }

        /// <summary>
        /// A component that does nothing with a sample. It stands in for a disabled filter, so the
        /// chain keeps the same layout.
        /// </summary>
        private sealed class NullFilter : ComponentBase
        {
            protected sealed override void DoInternalWork(General.Sample.Sample sample)
            {
            }

            protected sealed override void Initialize()
            {
            }
        }
    }
}
