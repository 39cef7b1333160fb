using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;

using Cynerix.MultilabGlobal.Clients.Classes;

using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.Components;
using Cynerix.MultilabGlobal.Service.TapTipApplication.State;
using Cynerix.MultilabGlobal.Service.UserWarnings;

namespace Cynerix.MultilabGlobal.Service.TapTipApplication.Application
{
    /// <summary>
    /// The event handlers here store and forward results. How to react to an event (a start, a wire
    /// break, a CJC failure, a timer, a found plateau, the end of post-buffering) is left to the
    /// current TapTipState, which is called with this instance as its argument. New reactions
    /// therefore go into the states, while a new kind of result needs the same Recorder, Calculator
    /// and Propagator steps used throughout this class.
    /// </summary>
    public class TapTipApplication : ApplicationBase
    {
        /// <summary>
        /// Preset numbers compared with TapTipPresetMode, which the constructor reads once from
        /// configuration. In this class only QuikTapTcPresetMode changes behaviour: start detection
        /// on channel 0 then activates the analyzer delays instead of notifying the state, and
        /// storing the second plateau triggers an intermediate calculation.
        /// </summary>
        internal const int TempCarbonPresetMode = 6;
        internal const int MultiLancePresetMode = 7;
        internal const int QuikTapTcPresetMode = 9;

        /// <summary>
        /// Indexes into MeasurementData.Channels and ChannelNumber values for the components: 0 is
        /// the bath channel and 1 the liquidus channel. The recorder and propagator also handle
        /// channel 2, which GetApplicationInfo describes as the lance curve.
        /// </summary>
        public const int ChannelNumberTempBath = 0;
        public const int ChannelNumberTempLiquidus = 1;
        /// <summary>
        /// Selects this application's entries among the configured application details and
        /// evaluation links. InitializeComponents and GetApplicationInfo both filter on it, so
        /// display positions and result lists come from the same configured details.
        /// </summary>
        private const int ApplicationTypeId = 5;

        //General controls
        private TapTipState _state;
        private bool _showGreenLightDuringMeasurement;
        private double _fixedDipTime;
        private double _maxMeasurementTime;
        private bool _fixedMeasurement;
        /// <summary>
        /// Chooses the ADC mode in SetApplicationAdc: true turns bath level on and the suppression
        /// filter off, false does the opposite.
        /// </summary>
        private bool _bathLevelEnabled;
        /// <summary>
        /// Guard for PostCalculate, set only at the very end of that method; once true, further
        /// calls return at once.
        /// </summary>
        private bool _postCalculationFinished;
        /// <summary>
        /// Evaluation type ids in configured display order; a result's display position is the
        /// index of its id here. The same list instance is given to the analyzers, the calculator
        /// and most detectors, so any change to it would be seen by all of them.
        /// </summary>
        private List<int> _displayPositions;

        /// <summary>
        /// Entities of the configured primary and secondary plateau evaluations, assigned in
        /// InitializeComponents. BothEvaluationsFound and MeasurementIsDone match channel results
        /// against them, so their answers are meaningful only after initialisation.
        /// </summary>
        private EvaluationTypeEntity _evaluationTypePrimaryChannel;
        private EvaluationTypeEntity _evaluationTypeSecondaryChannel;

        /// <summary>
        /// Settable only from inside this assembly; the code in this class neither sets nor reads
        /// it.
        /// </summary>
        public bool MeasurementEndAlreadySignaled { get; internal set; }

        /// <summary>
        /// Axis range for the lance curve in GetApplicationInfo. Assigning them later changes what
        /// clients see only when application info is built and sent again.
        /// </summary>
        public double MinValidLancePosition = -1;
        public double MaxValidLancePosition = -1;
        /// <summary>
        /// Only configuration lookups happen here. No component exists until InitializeComponents
        /// runs, so State is still null after construction.
        /// </summary>
        public TapTipApplication(Places place, string heatNumber) : base(place)
        {
            // NaN is the not-configured marker that ValidateParameters tests with double.IsNaN. A
            // zero or negative time would pass that test.
            _fixedDipTime = double.NaN;
            _maxMeasurementTime = double.NaN;

            // Copied into ApplicationInfo.HeatNumber each time application info is built.
            this.MeasurementData.HeatNumber = heatNumber;

            this.MeasurementData.ApplicationDisplayName = SystemConfigurator.Instance.GetParameterValue<string>(base.Place, ParameterName.TapTipApplicationDisplayName);
            // TapTipPresetMode has only a getter, so the preset read here holds for the whole life
            // of this instance, even if the configuration changes later.
            TapTipPresetMode = SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipParameterPresetMode);

            using (var manager = new DataManager())
            {
                // UnitSeconds is the unit of the plateau markers from CreatePlateauMarkerResult
                // and of the S0_Ind and S1_Ind entries in GetApplicationInfo's unit map.
                UnitSeconds = Unit.GetUnitByAbbreviation("s", LanguageEnum.ENG);
            }
        }

        #region Properties

        public int TapTipPresetMode { get; }

        public Unit UnitSeconds { get; }

        /// <summary>
        /// Null until InitializeComponents enters ReadyToMeasureState. The overrides and event
        /// handlers below call methods on it without a null check, so they throw
        /// NullReferenceException if they are reached before that point.
        /// </summary>
        public TapTipState State
        {
            get { return _state; }
            // The order is fixed: the old state's OnExit runs before the field changes, and the
            // new state's OnEnter runs after. An OnEnter that reads State therefore already sees
            // itself. Assigning null only exits the current state.
            set
            {
                //write debug message into log
                MlgLogger.Instance.WriteLogEntryAssync("New state: " + value?.GetType().Name, CategorySource.General, TraceEventType.Information, PriorityFilter.Filter);
                if (_state != null)
                {
                    _state.OnExit(this);
                }

                _state = value;

                if (_state != null)
                {
                    _state.OnEnter(this);
                }
            }
        }

        /// <summary>
        /// Seconds. The value is copied into MaxMeasurementTimer.NumberOfSeconds when the
        /// components are initialised, so changing it afterwards does not affect a timer that is
        /// already built.
        /// </summary>
        public double MaxMeasurementTime
        {
            get
            {
                return this._maxMeasurementTime;
            }
            set
            {
                this._maxMeasurementTime = value;
            }
        }

        /// <summary>
        /// Seconds. Copied into FixedDipTimer.NumberOfSeconds during InitializeComponents, so later
        /// changes do not reach the existing timer.
        /// </summary>
        public double FixedDipTime
        {
            get
            {
                return this._fixedDipTime;
            }
            set
            {
                this._fixedDipTime = value;
            }
        }

        public bool ShowGreenLightDuringMeasurement
        {
            get
            {
                return this._showGreenLightDuringMeasurement;
            }
            set
            {
                this._showGreenLightDuringMeasurement = value;
            }
        }

        public bool FixedMeasurement
        {
            get
            {
                return this._fixedMeasurement;
            }
            set
            {
                this._fixedMeasurement = value;
            }
        }

        /// <summary>
        /// Not validated. If it is changed after SetApplicationAdc has run, the ADC keeps the
        /// earlier mode until SetApplicationAdc is called again.
        /// </summary>
        public bool BathLevelEnabled
        {
            get
            {
                return this._bathLevelEnabled;
            }
            set
            {
                this._bathLevelEnabled = value;
            }
        }

        /// <summary>
        /// Answers in two steps whether a channel is still waiting for its evaluation. Example: a
        /// primary channel with a NO_CJC error and a secondary channel with no error and no results
        /// gives true; the same primary with a secondary channel that holds one result of any kind
        /// gives false.
        /// </summary>
        public bool HasChannelsRunning
        {
            get
            {
                var primaryChannel = MeasurementData.Channels[ChannelNumberTempBath];
                var secondaryChannel = MeasurementData.Channels[ChannelNumberTempLiquidus];

                // True when the primary channel has an error, or has no error and at least one
                // result of defined quality. False only for an error-free primary whose results
                // are all Undefined or absent.
                bool mightHaveValidResults = (primaryChannel.ChannelErrorCode == ErrorCode.NO_ERROR && primaryChannel.EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Undefined) > 0) || (primaryChannel.ChannelErrorCode != ErrorCode.NO_ERROR);

                if (!mightHaveValidResults)
                {
                    return true;
                }

                // Reduces to: the secondary channel has no error and holds no results at all.
                // Unlike the primary test, results of Undefined quality, such as plateau markers,
                // count here, and any secondary error gives false.
                return (secondaryChannel.ChannelErrorCode != ErrorCode.NO_ERROR || secondaryChannel.EvaluatedResults.Count <= 0) &&
                    (secondaryChannel.ChannelErrorCode == ErrorCode.NO_ERROR);
            }
        }

        /// <summary>
        /// Four window analyzers per channel, one per quality level. Within a channel they share
        /// evaluation type, unit, sample interval, limits and decimals and differ only in window
        /// height, window length and EvaluationQuality. Their class, SignalAnalyzerStartEnd or
        /// SignalAnalyzerEndStart, comes from the channel's configured evaluation type.
        /// </summary>
        public Cynerix.MultilabGlobal.Service.General.Component.WindowSignalAnalyzerBase QualityOneSignalAnalyzerPrimaryChannel { get; private set; }

        public Cynerix.MultilabGlobal.Service.General.Component.WindowSignalAnalyzerBase QualityTwoSignalAnalyzerPrimaryChannel { get; private set; }

        public Cynerix.MultilabGlobal.Service.General.Component.WindowSignalAnalyzerBase QualityThreeSignalAnalyzerPrimaryChannel { get; private set; }

        public Cynerix.MultilabGlobal.Service.General.Component.WindowSignalAnalyzerBase QualityFourSignalAnalyzerPrimaryChannel { get; private set; }

        public Cynerix.MultilabGlobal.Service.General.Component.WindowSignalAnalyzerBase QualityOneSignalAnalyzerSecondaryChannel { get; private set; }

        public Cynerix.MultilabGlobal.Service.General.Component.WindowSignalAnalyzerBase QualityTwoSignalAnalyzerSecondaryChannel { get; private set; }

        public Cynerix.MultilabGlobal.Service.General.Component.WindowSignalAnalyzerBase QualityThreeSignalAnalyzerSecondaryChannel { get; private set; }

        public Cynerix.MultilabGlobal.Service.General.Component.WindowSignalAnalyzerBase QualityFourSignalAnalyzerSecondaryChannel { get; private set; }

        /// <summary>
        /// Sends application info, status, evaluated results and calculated results for this place
        /// and channels 0, 1 and 2 to the clients.
        /// </summary>
        public MeasurementPropagator Propagator { get; private set; }

        /// <summary>
        /// Watches channel 0. Its handler deactivates it on the first StartDetected, then either
        /// activates the analyzer delays (QuikTap preset) or tells the state.
        /// </summary>
        public Cynerix.MultilabGlobal.Service.General.Component.StartDetectorBase StartDetectorPrimaryChannel { get; private set; }

        /// <summary>
        /// Records channels 0, 1 and 2 into MeasurementData with the configured pre- and
        /// post-buffer sizes. Its MeasurementEnd event leads to State.PostbufferingFinished, and
        /// most results reach the channels through its AddEvaluatedResultToChannel.
        /// </summary>
        public MeasurementRecorder Recorder { get; private set; }

        /// <summary>
        /// Part of the component chain only; this class handles no event from it.
        /// </summary>
        public SampleIndexer Indexer { get; private set; }

        /// <summary>
        /// Gathers every result added to Calculator.EvaluatedResults and applies the configured
        /// formulas: an Intermediate run in the QuikTap preset once both plateaus exist, and an
        /// EndOfMeasurement run in PostCalculate.
        /// </summary>
        public PostCalculator Calculator { get; private set; }

        /// <summary>
        /// Counts MaxMeasurementTime seconds at the configured sample interval; its elapsed handler
        /// stops all eight quality analyzers and then tells the state.
        /// </summary>
        public SampleTimer MaxMeasurementTimer { get; private set; }

        /// <summary>
        /// Counts FixedDipTime seconds. On expiry it deactivates itself and calls
        /// State.FixedDipTimerExpired.
        /// </summary>
        public SampleTimer FixedDipTimer { get; private set; }

        /// <summary>
        /// Hold off the quality analyzers after a start. Each deactivates itself on expiry and
        /// activates its own channel's analyzers.
        /// </summary>
        public SampleTimer SignalAnalyzerPrimaryChannelDelay { get; private set; }
        public SampleTimer SignalAnalyzerSecondaryChannelDelay { get; private set; }
        /// <summary>
        /// Wire-break detection uses a voltage observer and a temperature observer per channel, and
        /// both report through the same ChannelOpen handler.
        /// </summary>
        public VoltageBasedChannelObserver PrimaryChannelObserver { get; private set; }

        public VoltageBasedChannelObserver SecondaryChannelObserver { get; private set; }

        public TemperatureBasedChannelObserver PrimaryTempChannelObserver { get; private set; }

        public TemperatureBasedChannelObserver SecondaryTempChannelObserver { get; private set; }

        /// <summary>
        /// Report a NoCJC sample state to State.CjcFailure at most once per channel, because each
        /// monitor is deactivated when it reports.
        /// </summary>
        public TempSampleStateMonitor PrimaryChannelCjcStateMonitor { get; private set; }

        public TempSampleStateMonitor SecondaryChannelCjcStateMonitor { get; private set; }

        /// <summary>
        /// Activated by a BathLevel external event with that event's timestamp. The lance positions
        /// it finds are filed under channel 0 and added to the calculator.
        /// </summary>
        public LanceInputDetector LanceInputDetector { get; private set; }

        /// <summary>
        /// Measures the delay between a BathLevel event's timestamp and its TimeStampDIO value, and
        /// is activated only when that value is present.
        /// </summary>
        public TimeDelayDetector BathLevelDelayDetector { get; private set; }

        /// <summary>
        /// Takes its Timestamp from the SampleTime entry of a BathLevel event. Its results are
        /// filed under channel 0, sent to clients and added to the calculator.
        /// </summary>
        public DelayedSampleIndexDetector BathLevelSampleIndexDetector { get; private set; }

        /// <summary>
        /// Five observers on channel 0 with targets of 400, 800, 1200, 1400 and 1500 °C, compared
        /// in the current temperature mode. All share one result handler.
        /// </summary>
        public TemperatureObserver TemperatureObserver400 { get; private set; }

        public TemperatureObserver TemperatureObserver800 { get; private set; }

        public TemperatureObserver TemperatureObserver1200 { get; private set; }

        public TemperatureObserver TemperatureObserver1400 { get; private set; }

        public TemperatureObserver TemperatureObserver1500 { get; private set; }

        /// <summary>
        /// Configured with the RowNr, RowCou and NrOfDr evaluation types and no unit; this class
        /// handles no event from it.
        /// </summary>
        public QuikTapMetadataResolver QuikTapMetadataResolver { get; private set; }

        #endregion

        public void PostCalculate()
        {
            // Makes this method idempotent. Calculation, the MeasurementComplete status and
            // TransmissionComplete go out at most once per application instance, even when several
            // state paths call this.
            if (_postCalculationFinished)
            {
                return;
            }

            // No-evaluation placeholders must be in Calculator.EvaluatedResults before
            // DoCalculation runs, so that channels without a plateau still take part in the
            // calculation.
            GenerateNoEvalsForResults();

            // EndOfMeasurement uses everything gathered in Calculator.EvaluatedResults during the
            // run: plateaus, markers, observer, lance and delay results, and the placeholders just
            // added.
            var calcResults = Calculator.DoCalculation(PostCalculator.CalculationType.EndOfMeasurement);
            foreach (var result in calcResults)
            {
                // Final results are stored through the Recorder, whereas intermediate QuikTap
                // results go straight into MeasurementData.
                Recorder.AddCalculatedResult(result);
            }

            // Results go out before the PostCalculationFinished status and TransmissionComplete,
            // so a client already has the final values when it sees the end signals.
            Propagator.SendCalculatedResult(calcResults);
            Propagator.SendStatus(MeasurementState.PostCalculationFinished, DateTime.Now, ErrorCode.NO_ERROR);
            Propagator.SendTransmissionComplete();

            // The flag is set last. If DoCalculation or a send throws, it stays false and a later
            // call repeats the whole sequence, placeholders included.
            _postCalculationFinished = true;
        }

        /// <summary>
        /// For each non-temperature channel without a result of defined quality, this gets a
        /// no-calculation evaluation from a quality-One analyzer and handles it like a found
        /// plateau, except that no marker is created. It then adds placeholders for the temperature
        /// observers. PostCalculate calls it before the end calculation.
        /// </summary>
        public void GenerateNoEvalsForResults()
        {
            // channelNumber counts every channel in MeasurementData.Channels, including
            // temperature-type ones that are skipped. Index 0 uses the primary analyzer and every
            // other index uses the secondary one.
            int channelNumber = 0;
            foreach (var channel in MeasurementData.Channels)
            {
                // A single result of defined quality is enough to skip a channel. Plateau markers
                // are created with Undefined quality and so do not count. A secondary plateau
                // dropped below the minimum threshold was never stored, so that channel still gets
                // a placeholder.
                if (channel.ChannelType != ChannelType.Tmp &&
                    channel.EvaluatedResults.Count(r => r.Quality != EvaluatedResultQuality.Undefined) == 0) //no channel with valid result stored
                {
                    // Whichever analyzer is used, it receives the loop index, and the Recorder
                    // files the placeholder under result.ChannelNumber.
                    var result = channelNumber == 0 ? QualityOneSignalAnalyzerPrimaryChannel.GenerateNoCalcEvaluation(channelNumber) : QualityOneSignalAnalyzerSecondaryChannel.GenerateNoCalcEvaluation(channelNumber);
                    Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                    Calculator.EvaluatedResults.Add(result);
                    Propagator.SendEvaluatedResult(result);
                }

                channelNumber++;
            }

            GenerateTemperatureObserversNoCalc();
        }

        /// <summary>
        /// Adds placeholders for temperature observers without a result. They go to the same three
        /// places as real observer results: the channel record, the calculator and the clients.
        /// </summary>
        private void GenerateTemperatureObserversNoCalc()
        {
            EvaluatedResult GenerateNoCalc(TemperatureObserver temperatureObserver)
            {
                // A started observer that has detected its evaluation already sent its result and
                // gets no placeholder. An observer that was never started or detected nothing gets
                // a no-calc result.
                if (temperatureObserver.State != Cynerix.MultilabGlobal.Service.General.State.ComponentState.Active || !temperatureObserver.EvaluationDetected)
                {
                    return temperatureObserver.GenerateNoCalcEvaluation();
                }

                return null;
            }

            // Null entries are dropped, so only observers that produced a no-calc result are
            // recorded, added to the calculator and sent.
            foreach (var result in new[] { GenerateNoCalc(TemperatureObserver400), GenerateNoCalc(TemperatureObserver800), GenerateNoCalc(TemperatureObserver1200), GenerateNoCalc(TemperatureObserver1400), GenerateNoCalc(TemperatureObserver1500) }.Where(r => r != null).ToArray())
            {
                // Placeholders are handled in target order 400, 800, 1200, 1400, 1500 and filed
                // under each result's own ChannelNumber.
                Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                Calculator.EvaluatedResults.Add(result);
                Propagator.SendEvaluatedResult(result);
            }
        }
        /// <summary>
        /// Sets the Measurement-Errorcode
        /// </summary>
        public void SetMeasurementError()
        {
            // An error code that is already set is never overwritten. Among channel errors the
            // priority is CJC failure, then wire break, then timeout. Example: channel 0 has
            // WireBreak and channel 1 has CjcFailure, so the measurement gets CjcFailure. Other
            // channel error codes leave the measurement code unchanged.
            if (MeasurementData.MeasurementErrorCode == ErrorCode.NO_ERROR)
            {
                if (MeasurementData.Channels.Any(c => c.ChannelErrorCode == ErrorCode.NO_CJC))
                {
                    MeasurementData.MeasurementErrorCode = ErrorCode.NO_CJC;
                }
                else if (MeasurementData.Channels.Any(c => c.ChannelErrorCode == ErrorCode.WIRE_BREAK))
                {
                    MeasurementData.MeasurementErrorCode = ErrorCode.WIRE_BREAK;
                }
                else if (MeasurementData.Channels.Any(c => c.ChannelErrorCode == ErrorCode.TC_EVAL_TIMEOUT))
                {
                    MeasurementData.MeasurementErrorCode = ErrorCode.TC_EVAL_TIMEOUT;
                }
            }
        }

        /// <summary>
        /// Asks the receiver box for a fresh CJC temperature and the battery status for this place.
        /// The return values of both Execute calls are not checked, so the battery request is sent
        /// whatever the CJC request returned.
        /// </summary>
        public void RequestWirelessReceiverBoxUpdate()
        {
            // Without a probe, or after a probe timeout, no CJC or battery request is sent to the
            // receiver box.
            if (this.MeasurementData.MeasurementErrorCode != ErrorCode.NO_PROBE &&
                this.MeasurementData.MeasurementErrorCode != ErrorCode.LINK_BROKEN)
            {
                var cjcArgument = new MlgOperationArgumentCjcTemp() { Place = Place, UpdateInApplication = true };
                MlgClientManager.Instance.Execute(cjcArgument);

                var test = new MlgOperationArgumentBatteryStatusRequested() { Place = Place };
                MlgClientManager.Instance.Execute(test);
            }
        }

        public void PersistMeasurement()
        {
            // With StoreMeasurement false, no work item is queued: nothing is saved, exported or
            // announced to clients.
            if (base.StoreMeasurement)
            {
                // Saving runs on the database worker thread, so this returns before the data is
                // stored. The lambda receives MeasurementData through the state argument.
                WorkerThreadCatalog.DatabaseWorker.QueueUserWorkItem(new Action<object>(state =>
                {
                    // The cast expects MeasurementData to be a Measurement; QueueUserWorkItem
                    // passes it to the lambda as object.
                    var measurement = (Measurement)state;
                    // Saving comes first, so the maintenance check, the MeasurementId test and the
                    // XML export all run after the save.
                    measurement.SaveMeasurement();

                    // The maintenance warning is logged for both places, whichever place made this
                    // measurement.
                    if (Measurement.DatabaseMaintenanceRequired())
                    {
                        UserWarningManager.Instance.LogWarning(UserWarningType.DatabaseMaintenanceRequired, Places.Place1);
                        UserWarningManager.Instance.LogWarning(UserWarningType.DatabaseMaintenanceRequired, Places.Place2);
                    }

                    // A MeasurementId of 0 or less is treated as not saved, so clients are told
                    // only about measurements that got an id. The XML export below runs in either
                    // case.
                    if (measurement.MeasurementId > 0)
                    {
                        // The info view combines the saved measurement with the list of all
                        // display values and takes PlaceName from the measurement's own place, not
                        // from this application's Place.
                        var infoView = new MeasurementInfoView(measurement, Measurement.GetAllDisplayValuesMeasurements())
                        {
                            PlaceName = SystemConfigurator.Instance.GetCurrentPlaceInformation(measurement.MeasurementPlace).PlaceName
                        };

                        MlgClientManager.Instance.Execute(new MlgOperationArgumentMeasurementSaved() { MeasurementData = infoView });
                    }

                    // The XML export is the last step, after any client notification.
                    measurement.SaveToXml();
                }), base.MeasurementData);
            }
        }

        /// <summary>
        /// Only NaN is rejected; zero, negative or infinite times pass.
        /// </summary>
        protected override void ValidateParameters()
        {
            // Both values start as NaN in the constructor. A caller must set FixedDipTime and
            // MaxMeasurementTime before validation, or initialisation fails.
            if (double.IsNaN(_fixedDipTime))
            {
                throw new Cynerix.MultilabGlobal.Service.General.Exception.NotProperlyInitializedException("Fixed dip time needs to be set");
            }

            if (double.IsNaN(_maxMeasurementTime))
            {
                throw new Cynerix.MultilabGlobal.Service.General.Exception.NotProperlyInitializedException("Maximum measurement time for two channels needs to be set");
            }
        }

        /// <summary>
        /// Builds the client description of this measurement from configuration on every call: the
        /// x axis, heat number, sample interval, bath level, three channel axes, and the available
        /// and scoreboard result lists. Nothing is cached, so configuration changes reach clients
        /// the next time info is sent.
        /// </summary>
        private ApplicationInfo GetApplicationInfo()
        {
            ApplicationInfo info = new ApplicationInfo();
            info.ApplicationName = SystemConfigurator.Instance.GetParameterValue<string>(base.Place, ParameterName.TapTipApplicationDisplayName);
            info.ProbeType = base.Probe;
            // The x axis uses the whole-number format 0; the channel axes below use 0.0, one
            // decimal.
            info.XAxisFormat = "0";
            info.XAxisMinLevel = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipMinXAxisValue);
            info.XAxisMaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipMaxXAxisValue);
            info.HeatNumber = base.MeasurementData.HeatNumber;
            info.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval);
            info.BathLevelTemp = BathLevelHelper.GetValue(base.Place);
            info.BathLevelAbbr = SystemConfigurator.Instance.GetCurrentTemperatureMode().Unit.Abbreviation;
            // Channels are added in the order 0, 2, 1. The lance curve (channel 2) uses
            // MinValidLancePosition and MaxValidLancePosition, which default to -1 unless set
            // before this call.
            info.Channels.Add(new ChannelInfo()
            {
                AxisType = ChannelAxisType.Left,
                ChannelNumber = 0,
                DisplayName = SystemConfigurator.Instance.GetParameterValue<string>(base.Place, ParameterName.TapTipPrimaryChannelDisplayName),
                Format = "0.0",
                MaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMaxAxisValue),
                MinLevel = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMinAxisValue),
                UnitName = SystemConfigurator.Instance.GetParameterValue<string>(base.Place, ParameterName.TapTipPrimaryChannelUnitName)
            });

            // The configured VisualizeLancePositionCurve flag, held in useDemoImpedanceRejection,
            // and the current communication settings both go to
            // ApplicationInfo.ShouldVisualizeLancePositionCurve, which sets the final flag. The
            // lance channel entry below is added whether or not the curve is shown.
            Communication[] configs = SystemConfigurator.Instance.CurrentCommunicationSettings.ToArray();
            bool useDemoImpedanceRejection = SystemConfigurator.Instance.GetParameterValue<bool>(base.Place, ParameterName.VisualizeLancePositionCurve);
            bool shouldVisualizeLance = ApplicationInfo.ShouldVisualizeLancePositionCurve(base.Place, configs, useDemoImpedanceRejection);
            info.VisualizeLancePositionCurve = shouldVisualizeLance;

            info.Channels.Add(new ChannelInfo()
            {
                AxisType = ChannelAxisType.Right,
                ChannelNumber = 2,
                DisplayName = "Lance",
                Format = "0.0",
                MaxLevel = MaxValidLancePosition,
                MinLevel = MinValidLancePosition,
                UnitName = ""
            });

            info.Channels.Add(new ChannelInfo()
            {
                AxisType = ChannelAxisType.Right,
                ChannelNumber = 1,
                DisplayName = SystemConfigurator.Instance.GetParameterValue<string>(base.Place, ParameterName.TapTipSecondaryChannelDisplayName),
                Format = "0.0",
                MaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelMaxAxisValue),
                MinLevel = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelMinAxisValue),
                UnitName = SystemConfigurator.Instance.GetParameterValue<string>(base.Place, ParameterName.TapTipSecondaryChannelUnitName)
            });

            // Same formula id lookup as the Calculator's Formulas in InitializeComponents, so the
            // result lists match what the calculator produces.
            var formulas = SystemConfigurator.Instance.GetFormulas(SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipApplicationFormulaId), base.Place);

            Unit unitPrimary;
            Unit unitSecondary;
            Unit unitPosition;
            Unit unitMilliseconds;
            Unit unitSec;
            Unit noUnit;
            EvaluationTypeEntity evalPrimary;
            EvaluationTypeEntity evalSecondary;
            EvaluationTypeEntity bathLevelTempShift;
            EvaluationTypeEntity lancePosition;
            EvaluationTypeEntity bathLevelDelay;
            EvaluationTypeEntity t4;
            EvaluationTypeEntity t8;
            EvaluationTypeEntity t12;
            EvaluationTypeEntity t14;
            EvaluationTypeEntity t15;
            EvaluationTypeEntity s0Ind;
            EvaluationTypeEntity s1Ind;
            EvaluationTypeEntity rowNr;
            EvaluationTypeEntity rowCou;
            EvaluationTypeEntity nrOfDr;

            // All evaluation types and units for the result lists are looked up in one DataManager
            // scope before the loop below uses them.
            using (var manager = new DataManager())
            {
                noUnit = Unit.GetUnitByAbbreviation("", LanguageEnum.ENG);
                evalPrimary = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipPrimaryChannelEvaluationName), manager);
                evalSecondary = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipSecondaryChannelEvaluationName), manager);
                unitPrimary = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipPrimaryChannelEvaluationUnit), LanguageEnum.ENG, manager);
                unitSecondary = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipSecondaryChannelEvaluationUnit), LanguageEnum.ENG, manager);
                bathLevelTempShift = EvaluationTypeEntity.SelectByName("BLTS");
                lancePosition = EvaluationTypeEntity.SelectByName("BlLp");
                unitPosition = Unit.GetUnitByAbbreviation("Pos", LanguageEnum.ENG);
                bathLevelDelay = EvaluationTypeEntity.SelectByName("Bl_DL");
                unitMilliseconds = Unit.GetUnitByAbbreviation("ms", LanguageEnum.ENG);
                t4 = EvaluationTypeEntity.SelectByName("T4");
                t8 = EvaluationTypeEntity.SelectByName("T8");
                t12 = EvaluationTypeEntity.SelectByName("T12");
                t14 = EvaluationTypeEntity.SelectByName("T14");
                t15 = EvaluationTypeEntity.SelectByName("T15");
                unitSec = Unit.GetUnitByAbbreviation("s", LanguageEnum.ENG);
                s0Ind = EvaluationTypeEntity.SelectByName("S0_Ind");
                s1Ind = EvaluationTypeEntity.SelectByName("S1_Ind");
                rowNr = EvaluationTypeEntity.SelectByName("RowNr");
                rowCou = EvaluationTypeEntity.SelectByName("RowCou");
                nrOfDr = EvaluationTypeEntity.SelectByName("NrOfDr");
            }

            // Only details with this application's type id contribute. If none match,
            // AvailableResults and ScoreboardResults keep whatever the ApplicationInfo constructor
            // gave them.
            foreach (var appDetail in SystemConfigurator.Instance.GetCurrentApplicationDetails()[base.Place])
            {
                if (appDetail.ApplicationTypeId == ApplicationTypeId)
                {
                    // A collection initializer calls Dictionary.Add. If two of these keys are
                    // equal, for example the same evaluation type configured for both channels,
                    // Add throws ArgumentException.
                    var unitsPerDisplayValue = new Dictionary<EvaluationTypeEntity, Unit>
                    {
                        {evalPrimary, unitPrimary},
                        {evalSecondary, unitSecondary},
                        {bathLevelTempShift, unitMilliseconds},
                        {lancePosition, unitPosition },
                        {bathLevelDelay, unitMilliseconds },
                        {t4, unitSec },
                        {t8, unitSec },
                        {t12, unitSec },
                        {t14, unitSec },
                        {t15, unitSec },
                        {s0Ind, UnitSeconds },
                        {s1Ind, UnitSeconds },
                        {rowNr, noUnit },
                        {rowCou, noUnit },
                        {nrOfDr, noUnit}
                    };

                    // If more than one application detail has this type id, the last one processed
                    // decides AvailableResults and ScoreboardResults.
                    info.AvailableResults = GetAvailableResultsList(appDetail.ModelAppDisplay.DisplayValues, formulas, unitsPerDisplayValue);
                    info.ScoreboardResults = GetScoreboardDisplayResultsList(5, appDetail.ModelAppRemoteDisplay.ScoreboardEvaluationLinks.ToList(), formulas, unitsPerDisplayValue);
                }
            }

            return info;
        }

        public override void SendApplicationInfoToClients()
        {
            // A fresh info object is built from current configuration on every call.
            var info = GetApplicationInfo();
            this.Propagator.SendApplicationInfo(info);
        }

        /// <summary>
        /// Sends all recorded data during the measurement to the observer.
        /// It is used for resending the Measurement in the case of a client lost connection or graph resets.
        /// </summary>
        /// <param name="client">The observer to communicate with.</param>
        public override void SendRecordedMeasurementDataToClient(IMeasurementCallbackHandler client)
        {
            // Sent in the order of a fresh start: the description first, then the started signal,
            // then everything recorded so far.
            var info = GetApplicationInfo();
            this.Propagator.SendApplicationInfoToSpecificClient(client, info);

            this.Propagator.SendStartedToSpecificClient(client);
            this.Propagator.SendExistingDataToSpecificClient(client, base.MeasurementData);
        }

        public override void ProbeDetectionBufferArrived(List<InstrumentSample> samplesBeforeDetection, List<InstrumentSample> samplesAfterDetection)
        {
            // Both lists are stored by reference, so any later change the caller makes to them
            // shows up in MeasurementData.
            base.MeasurementData.SamplesBufferAfterProbeDetection = samplesAfterDetection;
            base.MeasurementData.SamplesBufferBeforeProbeDetection = samplesBeforeDetection;
        }

        /// <summary>
        /// Configures both ADC channels from the TapTip thermocouple, scale, burnout, temperature
        /// mode and CJC parameters and returns the result of Execute to the caller.
        /// </summary>
        public override bool SetApplicationAdc()
        {
            var configArgs = new MlgOperationArgumentConfigADC()
            {
                Place = Place,
                Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>()
                   {
                       new MlgOperationArgumentConfigADC.AdcConfiguration()
                       {
                       // Both ADC channels take their thermocouple type and ADC type from the bath
                       // channel parameter. Changing one channel's type alone is not supported
                       // here.
                       ChannelId = ChannelNumberTempBath,
                       tcType = (ThermoCoupleType)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipUsedThermocoupleType),
                       scale = (TemperatureScale)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.UsedTemperatureScale),
                       ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.Burnout),
                       adcType = AdcTypeConverter.ThermoCoupleTypeToAdcType((ThermoCoupleType)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipUsedThermocoupleType)),
                       TempMode = (TemperatureModeEnum)(SystemConfigurator.Instance.GetCurrentTemperatureMode()).TemperatureModeId,
                       CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(base.Place, ParameterName.ColdjunctionCompensationEnabled)
                       },
                       new MlgOperationArgumentConfigADC.AdcConfiguration()
                       {
                       ChannelId = ChannelNumberTempLiquidus,
                       tcType = (ThermoCoupleType)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipUsedThermocoupleType),
                       scale = (TemperatureScale)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.UsedTemperatureScale),
                       ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.Burnout),
                       adcType = AdcTypeConverter.ThermoCoupleTypeToAdcType((ThermoCoupleType)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipUsedThermocoupleType)),
                       TempMode = (TemperatureModeEnum)(SystemConfigurator.Instance.GetCurrentTemperatureMode()).TemperatureModeId,
                       CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(base.Place, ParameterName.ColdjunctionCompensationEnabled)
                       }
                   },
                EnableSuppressionFilter = !_bathLevelEnabled,
                EnableBathLevel = _bathLevelEnabled
            };

            return MlgClientManager.Instance.Execute(configArgs);
        }

        public override void ResetAdc()
        {
            var configArgs = new MlgOperationArgumentConfigADC
            {
                Place = Place,
                Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>()
                   {
                       new MlgOperationArgumentConfigADC.AdcConfiguration()
                       {
                       // The reset configuration uses fixed type S, Celsius and the Mltb ADC. Only
                       // burnout, temperature mode and CJC come from configuration, and the
                       // suppression filter is always turned back on.
                       ChannelId = ChannelNumberTempBath,
                       tcType = ThermoCoupleType.S,
                       scale = TemperatureScale.GS_ITS_90,
                       ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.Burnout),
                       adcType = AdcType.ADC_TYPE_Thermocouple_S,
                       TempMode = (TemperatureModeEnum)(SystemConfigurator.Instance.GetCurrentTemperatureMode()).TemperatureModeId,
                       CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(base.Place, ParameterName.ColdjunctionCompensationEnabled),
                       },
                       new MlgOperationArgumentConfigADC.AdcConfiguration()
                       {
                       ChannelId = ChannelNumberTempLiquidus,
                       tcType = ThermoCoupleType.S,
                       scale = TemperatureScale.GS_ITS_90,
                       ChannelBurnout = (Burnout)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.Burnout),
                       adcType = AdcType.ADC_TYPE_Thermocouple_S,
                       TempMode = (TemperatureModeEnum)(SystemConfigurator.Instance.GetCurrentTemperatureMode()).TemperatureModeId,
                       CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(base.Place, ParameterName.ColdjunctionCompensationEnabled)
                       }
                   },
                EnableSuppressionFilter = true
            };

            // Unlike in SetApplicationAdc, the result of Execute is discarded here.
            MlgClientManager.Instance.Execute(configArgs);
        }

        public override void ModuleAndCjcTempReceived(double cjcTemp, double cjcTimeStamp, double moduleTemp, double moduleTimeStamp)
        {
            // Convert.ToDecimal throws OverflowException for NaN, infinity or values outside the
            // decimal range.
            base.MeasurementData.CjcTemp = Convert.ToDecimal(cjcTemp);
            // Conversions and assignments run in order, so if a later value throws, the earlier
            // fields are already updated.
            base.MeasurementData.ModuleTemp = Convert.ToDecimal(moduleTemp);
            base.MeasurementData.CjcTimeStamp = Convert.ToDecimal(cjcTimeStamp);
            base.MeasurementData.ModuleTimeStamp = Convert.ToDecimal(moduleTimeStamp);
        }

        public override void DataAcquisitionStopped()
        {
            // Forwarded unchanged to the current state, like NewSetActivating below; the state
            // decides what stopping acquisition means in its phase.
            State.DataAquisitionStopped(this);
        }

        public override void NewSetActivating()
        {
            State.NewSetIsBeingActivated(this);
        }

        public override void AbortApplication(Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling.ErrorCode errorCode)
        {
            // Aborting acts only once. Later calls, and calls after the application is done, do
            // nothing.
            if (!ApplicationIsDone && !ApplicationAborted)
            {
                // The flag is set before the state is called, so an abort raised again from within
                // the state's handling returns at once.
                this.ApplicationAborted = true;
                MlgLogger.Instance.WriteLogEntryAssync($"Place {Place} AbortApplication in {this.ToString()}", CategorySource.General, TraceEventType.Information, PriorityFilter.PlaceWatcher);
                State.AbortApplication(this, errorCode);
                // In case of probe timeout or missing probe, signal the end of the post buffering immediately
                if (errorCode == ErrorCode.LINK_BROKEN || errorCode == ErrorCode.NO_PROBE)
                {
                    // Postbuffering ends immediately for these errors. Otherwise the state would
                    // wait for a Recorder.MeasurementEnd event.
                    State.PostbufferingFinished(this);
                }
            }
        }
        /// <summary>
        /// Builds every component from configuration for this place, assigning all its properties
        /// before its InitializeComponent call, then wires events and enters the first state. It
        /// reads FixedDipTime and MaxMeasurementTime and switches on the configured evaluation
        /// types, so those must be valid before it runs.
        /// </summary>
        protected override void InitializeComponents()
        {
            // Current temperature mode, cast to TemperatureModeEnum and handed to every
            // temperature observer.
            var tempScale = (TemperatureModeEnum)(SystemConfigurator.Instance.GetCurrentTemperatureMode()).TemperatureModeId;
            // This one list is shared by reference with the analyzers, the calculator, the lance
            // and delay detectors, the temperature observers and the metadata resolver. Only the
            // sample index detector gets an array copy.
            var displayPositions = new List<int>();

            // If several details match the type id, their display values are appended one after
            // another, so positions continue across details.
            foreach (var item in SystemConfigurator.Instance.GetCurrentApplicationDetails()[base.Place])
            {
                if (item.ApplicationTypeId == ApplicationTypeId)
                {
                    // The order of these ids matters, because GetDisplayPosition returns an
                    // evaluation type's index in this list.
                    item.ModelAppDisplay.DisplayValues.ForEach(v => displayPositions.Add(v.ID));
                }
            }

            _displayPositions = displayPositions;

            // ADC gain and burnout settings for the configured thermocouple type. Only their valid
            // voltage range is used here, by the wire-break observers.
            var config = SystemConfigurator.Instance.GetAdcGainBurnoutConfigByType(AdcTypeConverter.ThermoCoupleTypeToAdcType((ThermoCoupleType)SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipUsedThermocoupleType)));

            // The two delay timers hold off the quality analyzers after start. The primary delay
            // uses TapTipPrimaryChannelEvaluationDelay and the secondary delay uses TapTipSecondaryChannelEvaluationDelay.
            SignalAnalyzerPrimaryChannelDelay = new SampleTimer
            {
                NumberOfSeconds = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelEvaluationDelay),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval)
            };
            SignalAnalyzerPrimaryChannelDelay.InitializeComponent();

            SignalAnalyzerSecondaryChannelDelay = new SampleTimer
            {
                NumberOfSeconds = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelEvaluationDelay),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval)
            };
            SignalAnalyzerSecondaryChannelDelay.InitializeComponent();

            // FixedDipTime and MaxMeasurementTime are read here, so they must be set before
            // components are initialised.
            FixedDipTimer = new SampleTimer
            {
                NumberOfSeconds = this.FixedDipTime,
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval),
            };
            FixedDipTimer.InitializeComponent();

            MaxMeasurementTimer = new SampleTimer
            {
                NumberOfSeconds = this.MaxMeasurementTime,
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval),
            };
            MaxMeasurementTimer.InitializeComponent();

            // The start thresholds reuse the primary minimum and maximum threshold parameters,
            // which also set the primary analyzers' valid value range.
            StartDetectorPrimaryChannel = new Cynerix.MultilabGlobal.Service.Components.UsaStartDetector
            {
                ChannelNumber = 0,
                MaximumTreshold = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMaximumThreshold),
                MinimumTreshold = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMinimumThreshold),
                StartDebounce = SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipPrimaryChannelStartDebounce),
                FireOnEnd = true
            };
            StartDetectorPrimaryChannel.InitializeComponent();

            Indexer = new SampleIndexer
            {
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval)
            };
            Indexer.InitializeComponent();

            PrimaryChannelCjcStateMonitor = new TempSampleStateMonitor { ChannelNumber = ChannelNumberTempBath };

            PrimaryChannelCjcStateMonitor.InitializeComponent();

            SecondaryChannelCjcStateMonitor = new TempSampleStateMonitor { ChannelNumber = ChannelNumberTempLiquidus };
            SecondaryChannelCjcStateMonitor.InitializeComponent();

            // Voltage observers get both voltage limits from the ADC config; the temperature
            // observers below get only the minimum.
            PrimaryChannelObserver = new VoltageBasedChannelObserver
            {
                ChannelNumber = 0,
                DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelObserverDebounce),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval),
                MaximumValidVoltage = config.MaxValidVoltage,
                MinimumValidVoltage = config.MinValidVoltage
            };
            PrimaryChannelObserver.InitializeComponent();

            PrimaryTempChannelObserver = new TemperatureBasedChannelObserver
            {
                ChannelNumber = 0,
                DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelObserverDebounce),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval),
                MinimumValidVoltage = config.MinValidVoltage
            };

            PrimaryTempChannelObserver.InitializeComponent();

            SecondaryChannelObserver = new VoltageBasedChannelObserver
            {
                ChannelNumber = 1,
                DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelObserverDebounce),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval),
                MaximumValidVoltage = config.MaxValidVoltage,
                MinimumValidVoltage = config.MinValidVoltage
            };
            SecondaryChannelObserver.InitializeComponent();

            SecondaryTempChannelObserver = new TemperatureBasedChannelObserver
            {
                ChannelNumber = 1,
                DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelObserverDebounce),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval),
                MinimumValidVoltage = config.MinValidVoltage
            };
            SecondaryTempChannelObserver.InitializeComponent();

            var evaluationTypePrimaryChannel = SystemConfigurator.Instance.GetParameterValue<EvaluationType>(base.Place, ParameterName.TapTipPrimaryChannelEvaluationType);
            // Only StartToEnd and EndToStart create analyzers. The property assignments below need
            // one of these two values.
            switch (evaluationTypePrimaryChannel)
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

            // Also kept in a field, because BothEvaluationsFound and MeasurementIsDone identify
            // primary plateaus by this entity.
            _evaluationTypePrimaryChannel = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipPrimaryChannelEvaluationName));
            var unitPrim = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipPrimaryChannelEvaluationUnit), LanguageEnum.ENG);

            // The four primary analyzers are configured alike: channel 0, the same evaluation
            // type, unit, sample interval, limits, decimals and display positions. Only window
            // height, window length and EvaluationQuality differ.
            QualityOneSignalAnalyzerPrimaryChannel.ChannelNumber = 0;
            QualityOneSignalAnalyzerPrimaryChannel.EvaluationType = _evaluationTypePrimaryChannel;
            QualityOneSignalAnalyzerPrimaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval);
            QualityOneSignalAnalyzerPrimaryChannel.Unit = unitPrim;
            QualityOneSignalAnalyzerPrimaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelWindowHeightQualityOne);
            QualityOneSignalAnalyzerPrimaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelWindowLengthQualityOne);
            QualityOneSignalAnalyzerPrimaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityOne;
            QualityOneSignalAnalyzerPrimaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMinimumThreshold);
            QualityOneSignalAnalyzerPrimaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMaximumThreshold);
            // The literal 5 is the same value as ApplicationTypeId.
            QualityOneSignalAnalyzerPrimaryChannel.NumberOfDecimals = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationLink.GetEvaluationLink(QualityOneSignalAnalyzerPrimaryChannel.EvaluationType.EvaluationTypeId, base.Place, 5).NumberOfDecimals;
            QualityOneSignalAnalyzerPrimaryChannel.DisplayPositions = displayPositions;
            QualityOneSignalAnalyzerPrimaryChannel.InitializeComponent();

            QualityTwoSignalAnalyzerPrimaryChannel.ChannelNumber = 0;
            QualityTwoSignalAnalyzerPrimaryChannel.EvaluationType = _evaluationTypePrimaryChannel;
            QualityTwoSignalAnalyzerPrimaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval);
            QualityTwoSignalAnalyzerPrimaryChannel.Unit = unitPrim;
            QualityTwoSignalAnalyzerPrimaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelWindowHeightQualityTwo);
            QualityTwoSignalAnalyzerPrimaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelWindowLengthQualityTwo);
            QualityTwoSignalAnalyzerPrimaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityTwo;
            QualityTwoSignalAnalyzerPrimaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMinimumThreshold);
            QualityTwoSignalAnalyzerPrimaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMaximumThreshold);
            QualityTwoSignalAnalyzerPrimaryChannel.NumberOfDecimals = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationLink.GetEvaluationLink(QualityTwoSignalAnalyzerPrimaryChannel.EvaluationType.EvaluationTypeId, base.Place, 5).NumberOfDecimals;
            QualityTwoSignalAnalyzerPrimaryChannel.DisplayPositions = displayPositions;
            QualityTwoSignalAnalyzerPrimaryChannel.InitializeComponent();

            QualityThreeSignalAnalyzerPrimaryChannel.ChannelNumber = 0;
            QualityThreeSignalAnalyzerPrimaryChannel.EvaluationType = _evaluationTypePrimaryChannel;
            QualityThreeSignalAnalyzerPrimaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval);
            QualityThreeSignalAnalyzerPrimaryChannel.Unit = unitPrim;
            QualityThreeSignalAnalyzerPrimaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelWindowHeightQualityThree);
            QualityThreeSignalAnalyzerPrimaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelWindowLengthQualityThree);
            QualityThreeSignalAnalyzerPrimaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityThree;
            QualityThreeSignalAnalyzerPrimaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMinimumThreshold);
            QualityThreeSignalAnalyzerPrimaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMaximumThreshold);
            QualityThreeSignalAnalyzerPrimaryChannel.NumberOfDecimals = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationLink.GetEvaluationLink(QualityThreeSignalAnalyzerPrimaryChannel.EvaluationType.EvaluationTypeId, base.Place, 5).NumberOfDecimals;
            QualityThreeSignalAnalyzerPrimaryChannel.DisplayPositions = displayPositions;
            QualityThreeSignalAnalyzerPrimaryChannel.InitializeComponent();

            QualityFourSignalAnalyzerPrimaryChannel.ChannelNumber = 0;
            QualityFourSignalAnalyzerPrimaryChannel.EvaluationType = _evaluationTypePrimaryChannel;
            QualityFourSignalAnalyzerPrimaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval);
            QualityFourSignalAnalyzerPrimaryChannel.Unit = unitPrim;
            QualityFourSignalAnalyzerPrimaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelWindowHeightQualityFour);
            QualityFourSignalAnalyzerPrimaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelWindowLengthQualityFour);
            QualityFourSignalAnalyzerPrimaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityFour;
            QualityFourSignalAnalyzerPrimaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMinimumThreshold);
            QualityFourSignalAnalyzerPrimaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMaximumThreshold);
            QualityFourSignalAnalyzerPrimaryChannel.NumberOfDecimals = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationLink.GetEvaluationLink(QualityFourSignalAnalyzerPrimaryChannel.EvaluationType.EvaluationTypeId, base.Place, 5).NumberOfDecimals;
            QualityFourSignalAnalyzerPrimaryChannel.DisplayPositions = displayPositions;
            QualityFourSignalAnalyzerPrimaryChannel.InitializeComponent();

            var evaluationTypeSecondaryChannel = SystemConfigurator.Instance.GetParameterValue<EvaluationType>(base.Place, ParameterName.TapTipSecondaryChannelEvaluationType);
            switch (evaluationTypeSecondaryChannel)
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
            }

            // Kept in a field for matching secondary plateaus in BothEvaluationsFound and
            // MeasurementIsDone.
            _evaluationTypeSecondaryChannel = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipSecondaryChannelEvaluationName));
            var unitSec = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipSecondaryChannelEvaluationUnit), LanguageEnum.ENG);

            // The secondary analyzers follow the primary pattern on channel 1, with the secondary
            // window parameters, evaluation type and unit.
            QualityOneSignalAnalyzerSecondaryChannel.ChannelNumber = 1;
            QualityOneSignalAnalyzerSecondaryChannel.EvaluationType = _evaluationTypeSecondaryChannel;
            QualityOneSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval);
            QualityOneSignalAnalyzerSecondaryChannel.Unit = unitSec;
            QualityOneSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelWindowHeightQualityOne);
            QualityOneSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelWindowLengthQualityOne);
            QualityOneSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityOne;
            QualityOneSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMinimumThreshold);
            QualityOneSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMaximumThreshold);
            QualityOneSignalAnalyzerSecondaryChannel.NumberOfDecimals = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationLink.GetEvaluationLink(QualityOneSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId, base.Place, 5).NumberOfDecimals;
            QualityOneSignalAnalyzerSecondaryChannel.DisplayPositions = displayPositions;
            QualityOneSignalAnalyzerSecondaryChannel.InitializeComponent();

            QualityTwoSignalAnalyzerSecondaryChannel.ChannelNumber = 1;
            QualityTwoSignalAnalyzerSecondaryChannel.EvaluationType = _evaluationTypeSecondaryChannel;
            QualityTwoSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval);
            QualityTwoSignalAnalyzerSecondaryChannel.Unit = unitSec;
            QualityTwoSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelWindowHeightQualityTwo);
            QualityTwoSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelWindowLengthQualityTwo);
            QualityTwoSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityTwo;
            QualityTwoSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMinimumThreshold);
            QualityTwoSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMaximumThreshold);
            QualityTwoSignalAnalyzerSecondaryChannel.NumberOfDecimals = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationLink.GetEvaluationLink(QualityTwoSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId, base.Place, 5).NumberOfDecimals;
            QualityTwoSignalAnalyzerSecondaryChannel.DisplayPositions = displayPositions;
            QualityTwoSignalAnalyzerSecondaryChannel.InitializeComponent();

            QualityThreeSignalAnalyzerSecondaryChannel.ChannelNumber = 1;
            QualityThreeSignalAnalyzerSecondaryChannel.EvaluationType = _evaluationTypeSecondaryChannel;
            QualityThreeSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval);
            QualityThreeSignalAnalyzerSecondaryChannel.Unit = unitSec;
            QualityThreeSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelWindowHeightQualityThree);
            QualityThreeSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelWindowLengthQualityThree);
            QualityThreeSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityThree;
            QualityThreeSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMinimumThreshold);
            QualityThreeSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMaximumThreshold);
            QualityThreeSignalAnalyzerSecondaryChannel.NumberOfDecimals = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationLink.GetEvaluationLink(QualityThreeSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId, base.Place, 5).NumberOfDecimals;
            QualityThreeSignalAnalyzerSecondaryChannel.DisplayPositions = displayPositions;
            QualityThreeSignalAnalyzerSecondaryChannel.InitializeComponent();

            QualityFourSignalAnalyzerSecondaryChannel.ChannelNumber = 1;
            QualityFourSignalAnalyzerSecondaryChannel.EvaluationType = _evaluationTypeSecondaryChannel;
            QualityFourSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval);
            QualityFourSignalAnalyzerSecondaryChannel.Unit = unitSec;
            QualityFourSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelWindowHeightQualityFour);
            QualityFourSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelWindowLengthQualityFour);
            QualityFourSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityFour;
            QualityFourSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMinimumThreshold);
            QualityFourSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrimaryChannelMaximumThreshold);
            QualityFourSignalAnalyzerSecondaryChannel.NumberOfDecimals = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationLink.GetEvaluationLink(QualityFourSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId, base.Place, 5).NumberOfDecimals;
            QualityFourSignalAnalyzerSecondaryChannel.DisplayPositions = displayPositions;
            QualityFourSignalAnalyzerSecondaryChannel.InitializeComponent();

            // Its end of post-buffering raises MeasurementEnd, which InitializeStateMachine turns
            // into State.PostbufferingFinished.
            this.Recorder = new MeasurementRecorder
            {
                Measurement = base.MeasurementData,
                PostBufferSize = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPostbufferSize),
                PreBufferSize = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipPrebufferSize),
                SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.SampleInterval),
                ChannelNumberToRecord = new List<int> { 0, 1, 2 }
            };

            this.Recorder.InitializeComponent();

            // BlueLampEnabled comes from the current basic setup, not from the place parameters.
            var communication = BasicSetup.GetCurrentSetup();

            this.Propagator = new MeasurementPropagator
            {
                BlueLampEnabled = communication.BlueLampEnabled,
                Place = base.Place,
                ChannelNumbers = new List<int> { 0, 1, 2 }
            };

            this.Propagator.InitializeComponent();

            // The calculator is set up with Initialize and is not part of the component chain.
            // PostCalculate and the plateau handlers call it directly.
            this.Calculator = new PostCalculator
            {
                Formulas = SystemConfigurator.Instance.GetFormulas(SystemConfigurator.Instance.GetParameterValue<int>(base.Place, ParameterName.TapTipApplicationFormulaId), base.Place),
                DisplayPositions = displayPositions,
                Place = base.Place
            };
            this.Calculator.Initialize();

            // Lance positions are evaluated under BlLp with the Pos unit and filed under channel
            // 0.
            var evaluationTypeEntityLanceInput = EvaluationTypeEntity.SelectByName("BlLp", null);
            var unitEntityLance = Unit.GetUnitByAbbreviation("Pos", LanguageEnum.ENG);
            // The lance buffer variable depends on the place. Every place other than Place1 uses
            // the Place2 buffer.
            LanceInputDetector = new LanceInputDetector
            {
                LanceInputBufferVariableName = base.Place == Places.Place1 ? ".Place1LancePositions" : ".Place2LancePositions",
                EvaluationType = evaluationTypeEntityLanceInput,
                Unit = unitEntityLance,
                DisplayPositions = _displayPositions,
                NumberOfDecimals = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationLink.GetEvaluationLink(evaluationTypeEntityLanceInput.EvaluationTypeId, base.Place, ApplicationTypeId).NumberOfDecimals,
                ChannelNumber = 0
            };

            LanceInputDetector.InitializeComponent();

            // Bath level delay results use the Bl_DL type, the millisecond unit and zero decimals.
            var evaluationTypeBathLevelDelay = EvaluationTypeEntity.SelectByName("Bl_DL", null);
            var unitBathLevelDelay = Unit.GetUnitByAbbreviation("ms", LanguageEnum.ENG);
            this.BathLevelDelayDetector = new TimeDelayDetector
            {
                EvaluationType = evaluationTypeBathLevelDelay,
                Unit = unitBathLevelDelay,
                DisplayPositions = _displayPositions,
                NumberOfDecimals = 0,
                ChannelNumber = 0
            };

            BathLevelDelayDetector.InitializeComponent();

            var bathLevelTempShiftTime = EvaluationTypeEntity.SelectByName("BLTS", null);
            // Unlike the other detectors it gets an array copy of the display positions, and its
            // results are drawn on the graph. It reuses the millisecond unit.
            this.BathLevelSampleIndexDetector = new DelayedSampleIndexDetector("BathLevel_Tmp")
            {
                ChannelNumber = 0,
                EvaluationType = bathLevelTempShiftTime,
                DisplayPositions = _displayPositions.ToArray(),
                NumberOfDecimals = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationLink.GetEvaluationLink(bathLevelTempShiftTime.EvaluationTypeId, base.Place, ApplicationTypeId).NumberOfDecimals,
                DrawOnGraph = true,
                Unit = unitBathLevelDelay
            };

            var unitTemperatureObservers = Unit.GetUnitByAbbreviation("s", LanguageEnum.ENG);
            // Targets are given in Celsius. tempScale passes the current temperature mode so that
            // observers compare in the right scale.
            this.TemperatureObserver400 = new TemperatureObserver()
            {
                ChannelNumber = ChannelNumberTempBath,
                TargetTemperatureCelcius = 400,
                Unit = unitTemperatureObservers,
                TemperatureMode = tempScale,
                DisplayPositions = _displayPositions,
                EvaluationType = EvaluationTypeEntity.SelectByName("T4")
            };

            TemperatureObserver400.InitializeComponent();

            this.TemperatureObserver800 = new TemperatureObserver()
            {
                ChannelNumber = ChannelNumberTempBath,
                TargetTemperatureCelcius = 800,
                Unit = unitTemperatureObservers,
                TemperatureMode = tempScale,
                DisplayPositions = _displayPositions,
                EvaluationType = EvaluationTypeEntity.SelectByName("T8")
            };

            TemperatureObserver800.InitializeComponent();

            this.TemperatureObserver1200 = new TemperatureObserver()
            {
                ChannelNumber = ChannelNumberTempBath,
                TargetTemperatureCelcius = 1200,
                Unit = unitTemperatureObservers,
                TemperatureMode = tempScale,
                DisplayPositions = _displayPositions,
                EvaluationType = EvaluationTypeEntity.SelectByName("T12")
            };

            TemperatureObserver1200.InitializeComponent();

            this.TemperatureObserver1400 = new TemperatureObserver()
            {
                ChannelNumber = ChannelNumberTempBath,
                TargetTemperatureCelcius = 1400,
                Unit = unitTemperatureObservers,
                TemperatureMode = tempScale,
                DisplayPositions = _displayPositions,
                EvaluationType = EvaluationTypeEntity.SelectByName("T14")
            };

            TemperatureObserver1400.InitializeComponent();

            this.TemperatureObserver1500 = new TemperatureObserver()
            {
                ChannelNumber = ChannelNumberTempBath,
                TargetTemperatureCelcius = 1500,
                Unit = unitTemperatureObservers,
                TemperatureMode = tempScale,
                DisplayPositions = _displayPositions,
                EvaluationType = EvaluationTypeEntity.SelectByName("T15")
            };

            TemperatureObserver1500.InitializeComponent();

            var unitNoUnit = Unit.GetUnitByAbbreviation("", LanguageEnum.ENG);
            QuikTapMetadataResolver = new QuikTapMetadataResolver
            {
                DisplayPositions = displayPositions,
                EvaluationTypeRowNr = EvaluationTypeEntity.SelectByName("RowNr"),
                EvaluationTypeRowCounter = EvaluationTypeEntity.SelectByName("RowCou"),
                EvaluationTypeNrOfDrops = EvaluationTypeEntity.SelectByName("NrOfDr"),
                Unit = unitNoUnit
            };

            // The component chain and event wiring must exist before the first state is entered,
            // because ReadyToMeasureState.OnEnter runs in the State setter.
            InitializeComponentChain();
            InitializeStateMachine();

            State = new ReadyToMeasureState();

            // Parameter and config set ids are recorded only for real places, not for Simulation.
            if (base.Place != Places.Simulation)
            {
                // Stores which parameter set and place configuration set were active with the
                // measurement data.
                base.MeasurementData.UsedParamSetId = SystemConfigurator.Instance.GetCurrentParamSetId(base.Place);
                base.MeasurementData.UsedPlaceConfigSetId = SystemConfigurator.Instance.GetCurrentPlaceConfigSetId(base.Place);
            }
        }

        /// <summary>
        /// Checked with is, so a state type derived from ReadyToMeasureState also counts.
        /// </summary>
        protected override void VerifyGreenLampState()
        {
            // Lamps are resent only while ready to measure: red and yellow blink, everything else
            // is off.
            if (this.State is ReadyToMeasureState)
            {
                var resendArgument = new MlgOperationArgumentResendProbeAndLamps
                {
                    Place = base.Place,
                    Lamps = new Lamps
                    {
                        Green = OnOffState.Off,
                        Blue = OnOffState.Off,
                        Red = OnOffState.Blinking,
                        HornOrBlueLamp = OnOffState.Off,
                        Yellow = OnOffState.Blinking
                    },
                    ProbeType = base.Probe
                };

                MlgClientManager.Instance.Execute(resendArgument);
            }
        }

        /// <summary>
        /// Hands the created components to the base class as one array. The array holds the
        /// property values at call time, so this has to run after all of them are created. The
        /// calculator is used directly and is not in it.
        /// </summary>
        private void InitializeComponentChain()
        {
            base.PrepareComponentChain(new Cynerix.MultilabGlobal.Service.General.Component.IComponentBase[]   {
                StartDetectorPrimaryChannel,
                SignalAnalyzerPrimaryChannelDelay,
                SignalAnalyzerSecondaryChannelDelay,
                FixedDipTimer,
                MaxMeasurementTimer,
                Indexer,
                Recorder,
                Propagator,
                PrimaryChannelCjcStateMonitor,
                SecondaryChannelCjcStateMonitor,
                PrimaryChannelObserver,
                PrimaryTempChannelObserver,
                SecondaryChannelObserver,
                SecondaryTempChannelObserver,
                QualityOneSignalAnalyzerPrimaryChannel,
                QualityTwoSignalAnalyzerPrimaryChannel,
                QualityThreeSignalAnalyzerPrimaryChannel,
                QualityFourSignalAnalyzerPrimaryChannel,
                QualityOneSignalAnalyzerSecondaryChannel,
                QualityTwoSignalAnalyzerSecondaryChannel,
                QualityThreeSignalAnalyzerSecondaryChannel,
                QualityFourSignalAnalyzerSecondaryChannel,
                LanceInputDetector,
                BathLevelDelayDetector,
                TemperatureObserver400,
                TemperatureObserver800,
                TemperatureObserver1200,
                TemperatureObserver1400,
                TemperatureObserver1500
            }
                );
        }

        /// <summary>
        /// Subscribes handlers with +=. Calling this a second time would add every handler again
        /// and double each reaction.
        /// </summary>
        private void InitializeStateMachine()
        {
            #region COMPONENT EVENTS
            // Lance positions are stored and added to the calculator but not sent to clients here,
            // unlike the delay and sample index results below.
            LanceInputDetector.LancePositionFound += (result) =>
            {
                Recorder.AddEvaluatedResultToChannel(ChannelNumberTempBath, result);
                Calculator.EvaluatedResults.Add(result);
            };

            BathLevelDelayDetector.TimeDelayFound += (result) =>
            {
                // The detector is deactivated first so that one lance event gives at most one
                // delay result.
                BathLevelDelayDetector.Deactivate();
                Recorder.AddEvaluatedResultToChannel(ChannelNumberTempBath, result);
                Propagator.SendEvaluatedResult(result);
                Calculator.EvaluatedResults.Add(result);
            };

            // This detector is not deactivated here, so each evaluation it raises is stored, sent
            // and added to the calculator.
            BathLevelSampleIndexDetector.EvaluationFound += (sender, evaluation) =>
            {
                Recorder.AddEvaluatedResultToChannel(ChannelNumberTempBath, evaluation);
                Propagator.SendEvaluatedResult(evaluation);
                Calculator.EvaluatedResults.Add(evaluation);
            };

            StartDetectorPrimaryChannel.StartDetected += (_) =>
            {
                // Deactivated before anything else, so a further start condition on channel 0
                // cannot raise StartDetected again.
                StartDetectorPrimaryChannel.Deactivate();
                // The analyzer delays start here only in the QuikTap preset, where the external
                // pulse has already started the measurement. In other presets the start detection
                // does not activate them but starts the measurement.
                if (TapTipPresetMode == QuikTapTcPresetMode)
                {
                    SignalAnalyzerPrimaryChannelDelay.Activate();
                    SignalAnalyzerSecondaryChannelDelay.Activate();
                }
                else
                {
                    State.StartDetectedPrimaryChannel(this);
                }
            };

            PrimaryChannelCjcStateMonitor.TempSampleStateChanged += (_, _2) =>
            {
                if (PrimaryChannelCjcStateMonitor.SampleState == TmpSampleState.NoCJC)
                {
                    // The monitor is deactivated before the state is told, so each channel reports
                    // a CJC failure at most once.
                    PrimaryChannelCjcStateMonitor.Deactivate();
                    State.CjcFailure(this, ChannelNumberTempBath);
                }
            };

            // Same rule as for the primary monitor, reported with channel 1.
            SecondaryChannelCjcStateMonitor.TempSampleStateChanged += (_, _2) =>
            {
                if (SecondaryChannelCjcStateMonitor.SampleState == TmpSampleState.NoCJC)
                {
                    SecondaryChannelCjcStateMonitor.Deactivate();
                    State.CjcFailure(this, ChannelNumberTempLiquidus);
                }
            };

            // The timer is deactivated before the state is told, so the fixed dip expiry reaches
            // the state only once.
            FixedDipTimer.SampleTimerElapsed += () =>
            {
                FixedDipTimer.Deactivate();
                State.FixedDipTimerExpired(this);
            };

            MaxMeasurementTimer.SampleTimerElapsed += () =>
            {
                // When the maximum time expires, every quality analyzer gets MeasurementIsDone and
                // is then deactivated, before the state is told. The state therefore sees no new
                // evaluations after this point.
                MaxMeasurementTimer.Deactivate();

                QualityFourSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                QualityFourSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                QualityOneSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                QualityOneSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                QualityThreeSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                // Decides whether the measurement still waits for a channel. If the primary
                // channel has no error and no result other than NoEvaluation, it is still running
                // and this returns true. Otherwise this returns true only when the secondary
                // channel has no error and no evaluated results at all. Example: primary holds a
                // quality One result and secondary has no error and 0 results, so this returns
                // true. If secondary has a wire break, this returns false.
                QualityThreeSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                QualityTwoSignalAnalyzerPrimaryChannel.MeasurementIsDone();
                QualityTwoSignalAnalyzerSecondaryChannel.MeasurementIsDone();

                // Every analyzer has received MeasurementIsDone before any of them is deactivated.
                QualityFourSignalAnalyzerPrimaryChannel.Deactivate();
                QualityFourSignalAnalyzerSecondaryChannel.Deactivate();
                QualityOneSignalAnalyzerPrimaryChannel.Deactivate();
                QualityOneSignalAnalyzerSecondaryChannel.Deactivate();
                QualityThreeSignalAnalyzerPrimaryChannel.Deactivate();
                QualityThreeSignalAnalyzerSecondaryChannel.Deactivate();
                QualityTwoSignalAnalyzerPrimaryChannel.Deactivate();
                QualityTwoSignalAnalyzerSecondaryChannel.Deactivate();

                State.MaximumMeasurementTimerExpired(this);
            };

            // Each channel's four analyzers share one handler. The handler uses the sender to
            // deactivate only the analyzer that reported.
            QualityOneSignalAnalyzerPrimaryChannel.EvaluationFound += PrimaryChannelEvaluationFound;
            QualityTwoSignalAnalyzerPrimaryChannel.EvaluationFound += PrimaryChannelEvaluationFound;
            QualityThreeSignalAnalyzerPrimaryChannel.EvaluationFound += PrimaryChannelEvaluationFound;
            QualityFourSignalAnalyzerPrimaryChannel.EvaluationFound += PrimaryChannelEvaluationFound;
            QualityOneSignalAnalyzerSecondaryChannel.EvaluationFound += SecondaryChannelEvaluationFound;
            QualityTwoSignalAnalyzerSecondaryChannel.EvaluationFound += SecondaryChannelEvaluationFound;
            QualityThreeSignalAnalyzerSecondaryChannel.EvaluationFound += SecondaryChannelEvaluationFound;
            QualityFourSignalAnalyzerSecondaryChannel.EvaluationFound += SecondaryChannelEvaluationFound;

            SignalAnalyzerPrimaryChannelDelay.SampleTimerElapsed += () =>
            {
                SignalAnalyzerPrimaryChannelDelay.Deactivate();
                QualityOneSignalAnalyzerPrimaryChannel.Activate();
                // Quality One always starts after the delay. Qualities Two to Four start only when
                // TapTipCurveGradingEnabled is set, and the parameter is read when the delay elapses.
                if (SystemConfigurator.Instance.GetParameterValue<bool>(base.Place, ParameterName.TapTipCurveGradingEnabled))
                {
                    QualityTwoSignalAnalyzerPrimaryChannel.Activate();
                    QualityThreeSignalAnalyzerPrimaryChannel.Activate();
                    QualityFourSignalAnalyzerPrimaryChannel.Activate();
                }
            };

            // Same as the primary delay handler, for the secondary analyzers. The grading
            // parameter is read again here, so each channel follows the value that is current when
            // its own delay elapses.
            SignalAnalyzerSecondaryChannelDelay.SampleTimerElapsed += () =>
            {
                SignalAnalyzerSecondaryChannelDelay.Deactivate();
                QualityOneSignalAnalyzerSecondaryChannel.Activate();
                if (SystemConfigurator.Instance.GetParameterValue<bool>(base.Place, ParameterName.TapTipCurveGradingEnabled))
                {
                    QualityTwoSignalAnalyzerSecondaryChannel.Activate();
                    QualityThreeSignalAnalyzerSecondaryChannel.Activate();
                    QualityFourSignalAnalyzerSecondaryChannel.Activate();
                }
            };

            // The voltage observer and the temperature observer of a channel share one handler.
            // Both are deactivated in it, so a wire break is reported once per channel.
            PrimaryChannelObserver.ChannelOpen += PrimaryChannelObserver_ChannelOpen;
            PrimaryTempChannelObserver.ChannelOpen += PrimaryChannelObserver_ChannelOpen;
            SecondaryChannelObserver.ChannelOpen += SecondaryChannelObserver_ChannelOpen;
            SecondaryTempChannelObserver.ChannelOpen += SecondaryChannelObserver_ChannelOpen;

            // Normal end of post-buffering. AbortApplication calls the same state method directly
            // for LINK_BROKEN and NO_PROBE.
            Recorder.MeasurementEnd += () =>
            {
                State.PostbufferingFinished(this);
            };

            // All five observers share one handler, which takes the target temperature for its log
            // entry from the sender.
            TemperatureObserver400.EvaluationFound += TemperatureObserver_EvaluationFound;
            TemperatureObserver800.EvaluationFound += TemperatureObserver_EvaluationFound;
            TemperatureObserver1200.EvaluationFound += TemperatureObserver_EvaluationFound;
            TemperatureObserver1400.EvaluationFound += TemperatureObserver_EvaluationFound;
            TemperatureObserver1500.EvaluationFound += TemperatureObserver_EvaluationFound;
            #endregion
        }

        /// <summary>
        /// Results are filed under channel 0, which matches every observer's ChannelNumber, then
        /// sent and added to the calculator. The observer is not deactivated here.
        /// </summary>
        private void TemperatureObserver_EvaluationFound(TemperatureObserver sender, EvaluatedResult evaluatedResult)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"TemperatureObserver ({ sender.TargetTemperatureCelcius }): {evaluatedResult.Value}s", CategorySource.General, TraceEventType.Information, PriorityFilter.Filter);
            Recorder.AddEvaluatedResultToChannel(ChannelNumberTempBath, evaluatedResult);
            Propagator.SendEvaluatedResult(evaluatedResult);
            Calculator.EvaluatedResults.Add(evaluatedResult);
        }

        private void PrimaryChannelObserver_ChannelOpen()
        {
            PrimaryChannelObserver.Deactivate();
            PrimaryTempChannelObserver.Deactivate();
            // MeasurementIsDone treats a WIRE_BREAK error code on channel 0 as allowing the
            // measurement to end on the secondary plateau alone.
            State.WireBreak(this, ChannelNumberTempBath);
        }

        private void SecondaryChannelObserver_ChannelOpen()
        {
            SecondaryChannelObserver.Deactivate();
            SecondaryTempChannelObserver.Deactivate();
            State.WireBreak(this, ChannelNumberTempLiquidus);
        }

        private void PrimaryChannelEvaluationFound(Cynerix.MultilabGlobal.Service.General.Component.SignalAnalyzerBase sender, EvaluatedResult result)
        {
            // The analyzer stops after its first evaluation of any quality. Only quality One
            // results are recorded and drive the state.
            sender.Deactivate();

            if (result.Quality == EvaluatedResultQuality.QualityOne)
            {
                // Storing comes before the checks below, which read the channel results in
                // MeasurementData, the object the recorder was given as its Measurement.
                Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                Calculator.EvaluatedResults.Add(result);
                Propagator.SendEvaluatedResult(result);

                // The marker follows the plateau, so the plateau is already in the channel and the
                // calculator when the marker is added.
                CreatePlateauMarkerResult(result);

                if (BothEvaluationsFound())
                {
                    // In QuikTap mode interim reporting results are computed as soon as both
                    // plateaus exist. They go into MeasurementData directly, not through the
                    // recorder.
                    if (TapTipPresetMode == QuikTapTcPresetMode)
                    {
                        // This happens only in the QuikTap preset and only at the moment the
                        // second plateau is stored. Unlike PostCalculate, no flag is set and no
                        // status or transmission signal is sent.
                        var calcResults = Calculator.DoCalculation(PostCalculator.CalculationType.Intermediate);
                        foreach (var r in calcResults)
                        {
                            this.MeasurementData.AddCalculatedResult(r);
                        }

                        Propagator.SendCalculatedResult(calcResults);
                    }

                    State.BothEvaluationsFound(this);
                }

                // When BothEvaluationsFound is true, MeasurementIsDone is true as well, so on the
                // second plateau the state receives BothEvaluationsFound and then
                // MeasurementIsDone in the same call. Each channel has a single quality-One
                // analyzer that is deactivated on its first evaluation, so this block runs at most
                // once per channel unless that analyzer is activated again.
                if (MeasurementIsDone())
                {
                    State.MeasurementIsDone(this);
                }
            }
        }

        private void SecondaryChannelEvaluationFound(Cynerix.MultilabGlobal.Service.General.Component.SignalAnalyzerBase sender, EvaluatedResult result)
        {
            sender.Deactivate();

            // The secondary channel also rejects a plateau value below
            // TapTipSecondaryChannelEvaluationMinimumThreshold. Such a result is dropped, and the analyzer
            // stays deactivated.
            if (result.Quality == EvaluatedResultQuality.QualityOne && result.Value >= SystemConfigurator.Instance.GetParameterValue<double>(base.Place, ParameterName.TapTipSecondaryChannelEvaluationMinimumThreshold))
            {
                // Example: with a minimum threshold of 1200 and a plateau value of 1180, nothing
                // is stored, no marker is made and the state is not told.
                // GenerateNoEvalsForResults later gives channel 1 a placeholder if it still has no
                // defined-quality result.
                Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                Calculator.EvaluatedResults.Add(result);
                Propagator.SendEvaluatedResult(result);

                CreatePlateauMarkerResult(result);

                if (BothEvaluationsFound())
                {
                    if (TapTipPresetMode == QuikTapTcPresetMode)
                    {
                        var calcResults = Calculator.DoCalculation(PostCalculator.CalculationType.Intermediate);
                        foreach (var r in calcResults)
                        {
                            this.MeasurementData.AddCalculatedResult(r);
                        }

                        Propagator.SendCalculatedResult(calcResults);
                    }
                    State.BothEvaluationsFound(this);
                }

                // With a primary wire break, the secondary plateau ends the measurement on its
                // own: BothEvaluationsFound stays false, so the state receives only
                // MeasurementIsDone.
                if (MeasurementIsDone())
                {
                    State.MeasurementIsDone(this);
                }
            }
        }

        internal void CreatePlateauMarkerResult(EvaluatedResult channelEvaluatedResult)
        {
            // Channel 0 gets S0_Ind; every other channel number gets S1_Ind.
            var eval = EvaluationTypeEntity.SelectByName(channelEvaluatedResult.ChannelNumber == ChannelNumberTempBath ? "S0_Ind" : "S1_Ind");
            EvaluatedResult indexForCharts;
            // Only a ValidButRunToRun result gives the marker a value, namely the plateau's
            // EndIndex. Otherwise the marker keeps the source state and has no value set.
            if (channelEvaluatedResult.State == ResultState.Valid)
            {
                // Example: a Valid plateau with EndIndex 350 gives a marker with value 350, the
                // seconds unit and one decimal. Its timestamp, window and indexes are -1, and it
                // is not drawn on the graph.
                indexForCharts = new EvaluatedResult()
                {
                    Name = eval.Name,
                    DisplayName = eval.Description,
                    Unit = this.UnitSeconds,
                    Timestamp = -1,
                    WindowHeight = -1,
                    WindowLength = -1,
                    Value = channelEvaluatedResult.EndIndex,
                    ChannelNumber = channelEvaluatedResult.ChannelNumber,
                    EndIndex = -1,
                    BeginIndex = -1,
                    Quality = EvaluatedResultQuality.Undefined,
                    State = ResultState.Valid,
                    EvaluationType = eval,
                    NumberOfDecimals = 1,
                    DrawOnGraph = false
                };
            }
            else
            {
                // Differs from the Valid branch only in State, copied from the source, and Value,
                // which is left unassigned.
                var others = new EvaluatedResult()
                {
                    Name = eval.Name,
                    DisplayName = eval.Description,
                    Unit = this.UnitSeconds,
                    Timestamp = -1,
                    WindowHeight = -1,
                    WindowLength = -1,
                    ChannelNumber = channelEvaluatedResult.ChannelNumber,
                    EndIndex = -1,
                    BeginIndex = -1,
                    Quality = EvaluatedResultQuality.Undefined,
                    State = channelEvaluatedResult.State,
                    EvaluationType = eval,
                    NumberOfDecimals = 1,
                    DrawOnGraph = false
                };

                indexForCharts = others;
            }

            // The position comes from the marker's own S0_Ind or S1_Ind type, not from the
            // plateau's type, and is -1 if that type is not configured for display.
            indexForCharts.DisplayPosition = GetDisplayPosition(indexForCharts);

            // Markers have Undefined quality, so they never count as plateaus in
            // BothEvaluationsFound, MeasurementIsDone or GenerateNoEvalsForResults. They do count
            // in HasChannelsRunning's secondary test, which looks at all results.
            Recorder.AddEvaluatedResultToChannel(indexForCharts.ChannelNumber, indexForCharts);
            Calculator.EvaluatedResults.Add(indexForCharts);
            Propagator.SendEvaluatedResult(indexForCharts);
        }

        /// <summary>
        /// Finds the index of the result's evaluation type id in _displayPositions. Example: with
        /// ids [12, 40, 7], id 40 gives 1 and id 99 gives -1, and a repeated id gives its first
        /// index. ToList makes a new copy on each call.
        /// </summary>
        private int GetDisplayPosition(EvaluatedResult evaluationResult)
        {
            int index;
            // Returns -1 when the evaluation type is not configured for display.
            if (this._displayPositions.Contains(evaluationResult.EvaluationType.EvaluationTypeId))
            {
                index = _displayPositions.ToList().IndexOf(evaluationResult.EvaluationType.EvaluationTypeId);
            }
            else
            {
                index = -1;
            }

            return index;
        }

        /// <summary>
        /// Example: a stored secondary plateau and a WIRE_BREAK on channel 0 give true. The same
        /// case with NO_CJC on channel 0 gives false until a primary plateau is stored too.
        /// </summary>
        internal bool MeasurementIsDone()
        {
            var primaryChannel = MeasurementData.Channels[ChannelNumberTempBath];

            var evalFoundSecondaryChannel = MeasurementData.Channels[ChannelNumberTempLiquidus].EvaluatedResults
                .Any(r => r.EvaluationType == _evaluationTypeSecondaryChannel && r.Quality != EvaluatedResultQuality.Undefined);

            // The measurement is also done when the secondary channel found its plateau and the
            // primary channel had a wire break. A wire break on the secondary channel does not end
            // it here.
            if (BothEvaluationsFound() || (evalFoundSecondaryChannel && primaryChannel.ChannelErrorCode == ErrorCode.WIRE_BREAK))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Needs a result of defined quality with the configured type on each channel. Example: a
        /// primary plateau together with only a marker on channel 1 gives false, because the marker
        /// has a different type and Undefined quality.
        /// </summary>
        internal bool BothEvaluationsFound()
        {
            var primaryChannel = MeasurementData.Channels[ChannelNumberTempBath];
            var secondaryChannel = MeasurementData.Channels[ChannelNumberTempLiquidus];

            // Matching uses the configured evaluation types, so markers and observer results on
            // these channels do not count.
            var evalFoundPrimaryChannel = primaryChannel.EvaluatedResults
                .Any(r => r.EvaluationType == _evaluationTypePrimaryChannel && r.Quality != EvaluatedResultQuality.Undefined);

            var evalFoundSecondaryChannel = secondaryChannel.EvaluatedResults
                .Any(r => r.EvaluationType == _evaluationTypeSecondaryChannel && r.Quality != EvaluatedResultQuality.Undefined);

            if (evalFoundPrimaryChannel && evalFoundSecondaryChannel)
            {
                return true;
            }

            return false;
        }

        public override void ExternalEventOccured(Cynerix.MultilabGlobal.Service.General.Application.ExternalEvent occuredEvent)
        {
            // Only BathLevel events are handled; every other event type is ignored.
            if (occuredEvent.EventType == ExternalEventType.BathLevel)
            {
                // The lance detector is activated before CustomInformation is cast. If the cast
                // throws, the lance detector stays active, while the delay and sample index
                // detectors are not updated.
                LanceInputDetector.EventTimeStamp = occuredEvent.Timestamp;
                LanceInputDetector.Activate();
                // CustomInformation must implement IDictionary<string, object>, or the cast
                // throws. TimeStampDIO must hold a DateTime, or its cast throws
                // InvalidCastException.
                var customInfo = (IDictionary<string, object>)occuredEvent.CustomInformation;
                if (customInfo.TryGetValue("TimeStampDIO", out var tsDIO))
                {
                    // The event timestamp is the first time and the TimeStampDIO value the second.
                    // The detector is activated only when that entry exists.
                    BathLevelDelayDetector.FirstTimeStamp = occuredEvent.Timestamp;
                    BathLevelDelayDetector.SecondTimeStamp = (DateTime)tsDIO;
                    BathLevelDelayDetector.Activate();
                }

                if (customInfo.TryGetValue("SampleTime", out var sampleIndex))
                {
                    // SampleTime is converted with Convert.ToInt64, which throws on non-numeric
                    // values.
                    BathLevelSampleIndexDetector.Timestamp = Convert.ToInt64(sampleIndex);
                }
            }
        }

        protected override void OnTriggerQuikTapStart()
        {
            // A wrong preset is only logged. The external start still goes to the state.
            if (TapTipPresetMode != QuikTapTcPresetMode)
            {
                MlgLogger.Instance.WriteLogEntryAssync("Measurement start triggered by Level2 but NOT configured as QuikTap. Load the correct application preset!", CategorySource.General, TraceEventType.Error, PriorityFilter.Filter);
            }

            // Made in every preset. The state decides what an external start means in its current
            // phase.
            this.State.StartDetectedExternalPulse(this);
        }
    }
}
