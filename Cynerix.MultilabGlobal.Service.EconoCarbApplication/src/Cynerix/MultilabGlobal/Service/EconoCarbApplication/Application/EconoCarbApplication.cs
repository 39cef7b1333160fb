/*
 * Runs one EconoCarb measurement at a place as a state machine. InitializeComponents builds the
 * components from the place's configuration, chains them, wires their events to the current
 * EconoCarbState and starts in ReadyToMeasureState. The start detector, the timers, two wire-break
 * observers and four windowed signal analyzers are set up for channel 0, while channel 1 is only
 * watched for a short circuit. Each component event is forwarded to State, whose setter runs
 * OnExit and OnEnter, so the state objects decide the transitions while this class holds the
 * shared measurement data and components. Accepted quality-one evaluations feed the recorder, the
 * post calculator and the propagator; PostCalculate then runs the formulas once, and
 * PersistMeasurement saves the data on a background worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Cynerix.iM2.Logging;

using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;

using Cynerix.MultilabGlobal.Service.DataEngine;

using Cynerix.MultilabGlobal.Service.Components;

using Cynerix.MultilabGlobal.Clients.Classes;

using Cynerix.MultilabGlobal.Service.UserWarnings;

namespace Cynerix.MultilabGlobal.Service.EconoCarbApplication.Application
{
     /// <summary>
     /// Holds the components and flags of one measurement. MeasurementData, Place, Probe,
     /// StoreMeasurement, ApplicationIsDone and ApplicationAborted are not declared here but
     /// inherited, and the state objects reach all of them through the application reference they
     /// receive.
     /// </summary>
     public class EconoCarbApplication : ApplicationBase
    {

        /// <summary>
        /// The only channel whose samples are recorded, propagated and evaluated. Channel 1 is
        /// configured by its literal number in the ADC setup and the primary observer, and it is
        /// only observed for a short circuit.
        /// </summary>
        public const int ChannelNumber = 0;
        /// <summary>
        /// Compared with the ApplicationTypeId of this place's display entries and passed to
        /// EvaluationLink and GetScoreboardDisplayResultsList, so display positions, decimals and
        /// scoreboard results come only from entries with this id.
        /// </summary>
        private const int ApplicationTypeId = 6;

        /// <summary>
        /// Null until InitializeComponents assigns ReadyToMeasureState, so the forwarding methods
        /// below, such as DataAcquisitionStopped, need that call to have run first.
        /// </summary>
        private State.EconoCarbState _state;
        private bool _showGreenLightDuringMeasurement;
        /// <summary>
        /// NaN until a caller sets FixedDipTime; ValidateParameters rejects NaN, and
        /// InitializeComponents copies the value into FixedDipTimer.
        /// </summary>
        private double _fixedDipTime;
        /// <summary>
        /// NaN until a caller sets MaxMeasurementTime; ValidateParameters rejects NaN, and
        /// InitializeComponents copies the value into MaxMeasurementTimer.
        /// </summary>
        private double _maxMeasurementTime;
        private bool _fixedMeasurement;
        /// <summary>
        /// Set only as the last step of PostCalculate, so later calls do nothing; if that method
        /// throws before its end, the flag stays false and the next call runs again from the start.
        /// </summary>
        private bool _postCalculationFinished;

        #region constructors, destructors

        /// <summary>
        /// Marks both times as unset with NaN and stores the heat number and the configured display
        /// name in MeasurementData. No component is built here; that happens in
        /// InitializeComponents.
        /// </summary>
        public EconoCarbApplication(Places place, 
                                                 string heatNumber) : base(place)
        {
            _fixedDipTime = double.NaN;
            _maxMeasurementTime = double.NaN;

            MeasurementData.HeatNumber = heatNumber;

            MeasurementData.ApplicationDisplayName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.EconoCarbApplicationDisplayName);

        }

        #endregion

        #region public properties

        /// <summary>
        /// State object of the state machine
        /// </summary>
        public Cynerix.MultilabGlobal.Service.EconoCarbApplication.State.EconoCarbState State
        {
            get
            {
                return _state;
            }
            // Assigning runs OnExit on the old state and then OnEnter on the new one, each with
            // this application. Null on either side skips that call, and assigning the same object
            // again still runs its OnExit and then its OnEnter.
            set
            {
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
        /// Gets/Sets the maximum measurement time
        /// </summary>
        public double MaxMeasurementTime
        {
            get
            {
                return _maxMeasurementTime;
            }
            // Read once by InitializeComponents into MaxMeasurementTimer.NumberOfSeconds; a value
            // set after that call does not change the timer already built.
            set
            {
                _maxMeasurementTime = value;
            }
        }

        /// <summary>
        /// Gets/Sets the manual dip time
        /// </summary>
        public double FixedDipTime
        {
            get
            {
                return _fixedDipTime;
            }
            // Read once by InitializeComponents into FixedDipTimer.NumberOfSeconds; a value set
            // after that call does not change the timer already built.
            set
            {
                _fixedDipTime = value;
            }
        }

        /// <summary>
        /// Gets/Sets flag to enable green light feature
        /// </summary>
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

        public bool FixedMeasurement
        {
            get { return _fixedMeasurement; }
            set { _fixedMeasurement = value; }
        }

        /// <summary>
        /// Gets true if an error on a channel occured
        /// </summary>
        public bool HasErrors
        {
            get
            {
                // Looks only at channel 0; errors on any other entry of Channels are not counted.
                return MeasurementData.Channels[ChannelNumber].ChannelErrorCode != ErrorCode.NO_ERROR;
            }
        }

        /// <summary>
        /// Gets true if any channel is currently running and has no evaluated results
        /// </summary>
        public bool HasChannelRunning
        {
            get
            {
                var channel = MeasurementData.Channels[ChannelNumber];

                // The expression reduces to: channel 0 has no error and no evaluated results yet.
                // Example: NO_ERROR with 0 results gives true, NO_ERROR with 1 result gives false,
                // and any error code gives false whatever the count.
                return !((channel.ChannelErrorCode == ErrorCode.NO_ERROR && channel.EvaluatedResults.Count > 0) ||
                    channel.ChannelErrorCode != ErrorCode.NO_ERROR);
            }
        }

        /// <summary>
        /// Gets if PostCalculation has already been done
        /// </summary>
        public bool PostCalculationFinished
        {
            get { return _postCalculationFinished; }
        }

        /// <summary>
        /// Four analyzers of one kind for channel 0, one per EvaluatedResultQuality. The private
        /// setters mean that only this class assigns them, which happens in InitializeComponents.
        /// </summary>
        public WindowSignalAnalyzerBase QualityOneSignalAnalyzerSecondaryChannel
        {
            get;
            private set;
        }

        public WindowSignalAnalyzerBase QualityTwoSignalAnalyzerSecondaryChannel
        {
            get;
            private set;
        }

        public WindowSignalAnalyzerBase QualityThreeSignalAnalyzerSecondaryChannel
        {
            get;
            private set;
        }

        public WindowSignalAnalyzerBase QualityFourSignalAnalyzerSecondaryChannel
        {
            get;
            private set;
        }

        public MeasurementPropagator Propagator
        {
            get;
            private set;
        }

        public StartDetectorBase StartDetectorSecondaryChannel
        {
            get;
            private set;
        }

        public MeasurementRecorder Recorder
        {
            get;
            private set;
        }

        public SampleIndexer Indexer
        {
            get;
            private set;
        }

        public PostCalculator Calculator
        {
            get;
            private set;
        }

        /// <summary>
        /// Built in InitializeComponents; the elapse handlers of the three timers are wired in
        /// InitializeStateMachine.
        /// </summary>
        public SampleTimer MaxMeasurementTimer
        {
            get;
            private set;
        }

        public SampleTimer FixedDipTimer
        {
            get;
            private set;
        }

        public SampleTimer SignalAnalyzerSecondaryChannelDelay
        {
            get;
            private set;
        }

        /// <summary>
        /// Both channel observers are created in InitializeComponents: this one for channel 0 and
        /// PrimaryChannelObserver for channel 1, each with its own valid voltage window.
        /// </summary>
        public VoltageBasedChannelObserver SecondaryChannelObserver
        {
            get;
            private set;
        }

        public VoltageBasedChannelObserver PrimaryChannelObserver
        {
            get;
            private set;
        }

        public TemperatureBasedChannelObserver SecondaryTempChannelObserver
        {
            get;
            private set;
        }

        public TempSampleStateMonitor CjcStateMonitor
        {
            get;
            private set;
        }

        #endregion

        #region public methods

        /// <summary>
        /// PostCalculates
        /// </summary>
        public void PostCalculate()
        {
            // Runs at most once per application, guarded by the flag set at its end. Only the
            // first entry of Channels is checked for missing evaluations, because the counter is 0
            // only on the first pass of the loop; every other channel passes through unchanged.
            if (!PostCalculationFinished)
            {
                int counter = 0;

                //check for empty channel and set to error/no result
                foreach (Channel channel in MeasurementData.Channels)
                {
                    if (counter == 0)
                    {
                        if (channel.EvaluatedResults.Count == 0)
                        {
                            // An existing channel error is kept. NO_EVALUATION is set
                            // only when the channel had no error, so the earlier cause stays the
                            // reported one.
                            if (channel.ChannelErrorCode == ErrorCode.NO_ERROR)
                            {
                                MeasurementData.SetChannelError(counter, ErrorCode.NO_EVALUATION);
                                Propagator.SendApplicationError(ErrorCode.NO_EVALUATION);
                                MeasurementData.MeasurementErrorCode = ErrorCode.NO_EVALUATION;
                            }

                            // Even when the channel already carried an error, a result from
                            // GenerateNoCalcEvaluation(0) on the quality-one analyzer is added, so
                            // the recorder, the calculator's input list and the clients each
                            // receive one entry for the channel it names.
                            var notevaluated = QualityOneSignalAnalyzerSecondaryChannel.GenerateNoCalcEvaluation(0);
                            Recorder.AddEvaluatedResultToChannel(notevaluated.ChannelNumber, notevaluated);
                            Calculator.EvaluatedResults.Add(notevaluated);
                            Propagator.SendEvaluatedResult(notevaluated);
                        }
                    }
                    counter++;
                }

                // The calculator works on everything in Calculator.EvaluatedResults: the results
                // accepted in SecondaryChannelEvaluationFound and any result added by the loop
                // above.
                List<CalculatedResult> calculatedResults = Calculator.DoCalculation();

                // Each calculated result is stored in the measurement before the whole list is
                // sent to clients in one call.
                foreach (CalculatedResult result in calculatedResults)
                {
                    Recorder.AddCalculatedResult(result);
                }

                Propagator.SendCalculatedResult(calculatedResults);

                // The status goes out with NO_ERROR even when the loop set NO_EVALUATION; that
                // error was already sent separately through SendApplicationError.
                Propagator.SendStatus((MeasurementState.PostCalculationFinished), DateTime.Now, ErrorCode.NO_ERROR);
                _postCalculationFinished = true;
            }
        }

        /// <summary>
        /// Sets error code depending on channels error code
        /// </summary>
        public void SetMeasurementError()
        {
            // An error that is already set is never overwritten. Otherwise the channel errors are
            // checked in this priority: WIRE_BREAK, then UNSUPPORTED_PROBE, then
            // NO_EVALUATION. Other channel error codes leave the measurement error
            // unchanged.
            if (MeasurementData.MeasurementErrorCode == ErrorCode.NO_ERROR)
            {
                if (MeasurementData.Channels.Any(c => c.ChannelErrorCode == ErrorCode.WIRE_BREAK))
                {
                    MeasurementData.MeasurementErrorCode = ErrorCode.WIRE_BREAK;
                    return;
                }

                if (MeasurementData.Channels.Any(c => c.ChannelErrorCode == ErrorCode.UNSUPPORTED_PROBE))
                {
                    MeasurementData.MeasurementErrorCode = ErrorCode.UNSUPPORTED_PROBE;
                    return;
                }

                if (MeasurementData.Channels.Any(c => c.ChannelErrorCode == ErrorCode.NO_EVALUATION))
                {
                    MeasurementData.MeasurementErrorCode = ErrorCode.NO_EVALUATION;
                }
            }
        }

        /// <summary>
        /// Requests the CJC temp from the WirelessReceiverBox
        /// </summary>
        public void RequestWirelessReceiverBoxUpdate()
        {
            //if something is wrong with the measurement we don't want to send a WeakWireless warning
            if (MeasurementData.MeasurementErrorCode == ErrorCode.LINK_BROKEN)
                return;

            // Two separate requests go to MlgClientManager for this place: first the CJC
            // temperature with UpdateInApplication set, then the battery status. Nothing is
            // returned to the caller.
            var argument = new MlgOperationArgumentCjcTemp() { Place = this.Place, UpdateInApplication = true };
            MlgClientManager.Instance.Execute(argument);

            //And battery status
            var batteryStatus = new MlgOperationArgumentBatteryStatusRequested() { Place = this.Place };
            MlgClientManager.Instance.Execute(batteryStatus);
        }

        /// <summary>
        /// Persists measurement to database and XML export depending on global config flag.
        /// </summary>
        public void PersistMeasurement()
        {
            // When the inherited StoreMeasurement flag is false, nothing is saved, exported or
            // announced.
            if (StoreMeasurement)
            {
                // The work is queued on the database worker, so this method returns before
                // anything is saved. MeasurementData is passed as the state argument, and the
                // lambda works on that object without reaching back into this application.
                WorkerThreadCatalog.DatabaseWorker.QueueUserWorkItem
                    (new Action<object>((state) =>
                    {
                        Measurement measurementData = (Measurement)state;
                        measurementData.SaveMeasurement();
                        // The maintenance warning is logged for both Place1 and Place2, whatever
                        // place this measurement belongs to.
                        if (Measurement.DatabaseMaintenanceRequired())
                        {
                            UserWarningManager.Instance.LogWarning(UserWarningType.DatabaseMaintenanceRequired, Places.Place1);
                            UserWarningManager.Instance.LogWarning(UserWarningType.DatabaseMaintenanceRequired, Places.Place2);
                        }

                        // Clients hear about the save only when the measurement has a positive id
                        // after SaveMeasurement; the view is built from the saved data,
                        // GetAllDisplayValuesMeasurements and the configured place name. The XML
                        // export below runs in either case.
                        if (measurementData.MeasurementId > 0)
                        {
                            MeasurementInfoView overview = new MeasurementInfoView(measurementData, Measurement.GetAllDisplayValuesMeasurements());

                            overview.PlaceName = SystemConfigurator.Instance.GetCurrentPlaceInformation(measurementData.MeasurementPlace).PlaceName;

                            MlgClientManager.Instance.Execute(new MlgOperationArgumentMeasurementSaved()
                                {
                                    MeasurementData = overview
                                });
                        }

                        // Runs after the database save and the notification, so an exception
                        // thrown earlier in the lambda skips the export.
                        measurementData.SaveToXml();
                    }),
                    this.MeasurementData);
            }
        }

        /// <summary>
        /// Validates the configured parameters
        /// </summary>
        protected override void ValidateParameters()
        {
            // Both times start as NaN in the constructor, so each must be assigned through its
            // property first. double.IsNaN is needed because NaN compared with == is unequal to
            // every value, itself included.
            if (double.IsNaN(_fixedDipTime))
            {
                throw new NotProperlyInitializedException("Fixed dip time needs to be set");
            }

            if (double.IsNaN(_maxMeasurementTime))
            {
                throw new NotProperlyInitializedException("Maximum measurement time for two channels needs to be set");
            }
        }

        /// <summary>
        /// Builds the layout clients need to show the measurement: an x axis with format "0", the
        /// place's x-axis limits and sample interval, and one left-axis entry for channel 0 whose
        /// values use the format "0.0", one decimal place.
        /// </summary>
        private ApplicationInfo GetApplicationInfo()
        {
            ApplicationInfo info = new ApplicationInfo();
            info.ApplicationName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.EconoCarbApplicationDisplayName);
            info.ProbeType = Probe;

            info.XAxisFormat = "0";
            info.XAxisMinLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMinXAxisValue);
            info.XAxisMaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMaxXAxisValue);

            info.HeatNumber = MeasurementData.HeatNumber;
            info.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);

            info.Channels.Add(new ChannelInfo()
            {
                AxisType = ChannelAxisType.Left,
                ChannelNumber = ChannelNumber,
                DisplayName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.EconoCarbChannelDisplayName),
                Format = "0.0",
                MaxLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbChannelMaxAxisValue),
                MinLevel = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbChannelMinAxisValue),
                UnitName = SystemConfigurator.Instance.GetParameterValue<string>(Place, ParameterName.EconoCarbChannelUnitName)
            });

            // Uses the same formula id parameter and place as the PostCalculator built in
            // InitializeComponents, so the listed results come from the same formulas that
            // PostCalculate later runs.
            List<Formula> formulas = SystemConfigurator.Instance.GetFormulas(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EconOCarbApplicationFormulaId), Place);

            EvaluationTypeEntity type;
            Unit unit;
            // Evaluation type and unit are read within one DataManager, which is disposed at the
            // end of the using block. The unit is always looked up in LanguageEnum.ENG.
            using (DataManager manager = new DataManager())
            {
                type = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EconoCarbChannelEvaluationName), manager);
                unit = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EconoCarbChannelEvaluationUnit),
                                        LanguageEnum.ENG, manager);
            }

            // Each display entry of this place with ApplicationTypeId 6 overwrites
            // AvailableResults and ScoreboardResults. With several matches the last one wins; with
            // none, both keep whatever a new ApplicationInfo holds.
            foreach (var displayApp in SystemConfigurator.Instance.GetCurrentApplicationDetails()[Place])
            {
                if (displayApp.ApplicationTypeId == ApplicationTypeId)
                {
                    // A fresh map with the single pair of configured evaluation type and unit is
                    // built for each matching entry.
                    Dictionary<EvaluationTypeEntity, Unit> evalTypes = new Dictionary<EvaluationTypeEntity, Unit>();
                    evalTypes.Add(type, unit);

                    info.AvailableResults = GetAvailableResultsList(displayApp.ModelAppDisplay.DisplayValues,
                                                                    formulas, evalTypes);

                    info.ScoreboardResults = GetScoreboardDisplayResultsList(ApplicationTypeId,
                                                                     displayApp.ModelAppRemoteDisplay.ScoreboardEvaluationLinks.ToList(), formulas, evalTypes);
                }
            }

            return info;
        }

        /// <summary>
        /// Sends ApplicationInfo to all clients
        /// </summary>
        public override void SendApplicationInfoToClients()
        {
            // GetApplicationInfo reads configuration and the database again on every call.
            Propagator.SendApplicationInfo(GetApplicationInfo());
        }

        /// <summary>
        /// Sends recorded measurement data to a freshly connected client.
        /// </summary>
        /// <param name="client"></param>
        public override void SendRecordedMeasurementDataToClient(IMeasurementCallbackHandler client)
        {
            // A client that connects late receives the layout first, then the started notice, then
            // the data recorded so far.
            Propagator.SendApplicationInfoToSpecificClient(client, GetApplicationInfo());
            this.Propagator.SendStartedToSpecificClient(client);
            this.Propagator.SendExistingDataToSpecificClient(client, this.MeasurementData);
        }

        /// <summary>
        /// A buffer was sent from Instrument for Probe Detection
        /// </summary>
        public override void ProbeDetectionBufferArrived(List<InstrumentSample> samplesBeforeDetection,
                                                         List<InstrumentSample> samplesAfterDetection)
        {
            // The lists are stored as references, not copied, so later changes to them by the
            // caller show up in MeasurementData.
            MeasurementData.SamplesBufferAfterProbeDetection = samplesAfterDetection;
            MeasurementData.SamplesBufferBeforeProbeDetection = samplesBeforeDetection;
        }

        /// <summary>
        /// Sets application specific ADC configurations
        /// </summary>
        public override bool SetApplicationAdc()
        {
            // Configures two ADC channels for this place. Channel 0 takes its thermocouple type
            // from EconoCarbUsedThermocoupleType and has its ADC type fixed to
            // ADC_TYPE_Thermocouple_S; channel 1 takes UsedThermocoupleType and derives its ADC
            // type from it with AdcTypeConverter. Scale, burnout, temperature mode and CJC come
            // from the same parameters for both, and the method returns the result of Execute.
            var argument = new MlgOperationArgumentConfigADC()
            {
                Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>()
                    {
                    new MlgOperationArgumentConfigADC.AdcConfiguration()
                        {
                            ChannelId = EconoCarbApplication.ChannelNumber,
                            tcType = (ThermoCoupleType)SystemConfigurator.Instance.
                                        GetParameterValue<int>(this.Place, ParameterName.EconoCarbUsedThermocoupleType),
                            scale = (TemperatureScale)SystemConfigurator.Instance.
                                        GetParameterValue<int>(this.Place, ParameterName.UsedTemperatureScale),
                            ChannelBurnout = (Burnout)SystemConfigurator.Instance.
                                        GetParameterValue<int>(this.Place, ParameterName.Burnout),
                            adcType = AdcType.ADC_TYPE_Thermocouple_S,
                            TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(this.Place, ParameterName.ColdjunctionCompensationEnabled)
                        },

                        new MlgOperationArgumentConfigADC.AdcConfiguration()
                        {
                            ChannelId = 1,
                             tcType = (ThermoCoupleType)SystemConfigurator.Instance.
                                        GetParameterValue<int>(this.Place, ParameterName.UsedThermocoupleType),
                            scale = (TemperatureScale)SystemConfigurator.Instance.
                                        GetParameterValue<int>(this.Place, ParameterName.UsedTemperatureScale),
                            ChannelBurnout = (Burnout)SystemConfigurator.Instance.
                                        GetParameterValue<int>(this.Place, ParameterName.Burnout),
                             adcType = AdcTypeConverter.ThermoCoupleTypeToAdcType(
                                  (ThermoCoupleType)SystemConfigurator.Instance.
                                        GetParameterValue<int>(this.Place, ParameterName.UsedThermocoupleType)),
                             TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                             CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(this.Place, ParameterName.ColdjunctionCompensationEnabled)
                        }
                    },
                EnableSuppressionFilter = true,
                Place = Place
            };


            return MlgClientManager.Instance.Execute(argument);
        }

        /// <summary>
        /// Reset ADC to default settings
        /// </summary>
        public override void ResetAdc()
        {
            //return to default ADC configurations in IDLE
            var argument = new MlgOperationArgumentConfigADC()
            {
                Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>()
                    {
                    new MlgOperationArgumentConfigADC.AdcConfiguration()
                        {
                        // Both channels are reset alike: thermocouple type S, ADC type S and
                        // ITS-90 scale are fixed, while burnout, temperature mode and CJC still
                        // come from this place's configuration.
                        ChannelId = EconoCarbApplication.ChannelNumber,
                        tcType = ThermoCoupleType.S,
                        scale = TemperatureScale.GS_ITS_90,
                        ChannelBurnout = (Burnout)SystemConfigurator.Instance.
                                        GetParameterValue<int>(this.Place, ParameterName.Burnout),
                        adcType = AdcType.ADC_TYPE_Thermocouple_S,
                        TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                        CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(this.Place, ParameterName.ColdjunctionCompensationEnabled)
                        },

                        new MlgOperationArgumentConfigADC.AdcConfiguration()
                        {
                            ChannelId = 1,
                            tcType = ThermoCoupleType.S,
                            scale = TemperatureScale.GS_ITS_90,
                            ChannelBurnout = (Burnout)SystemConfigurator.Instance.
                                        GetParameterValue<int>(this.Place, ParameterName.Burnout),
                            adcType = AdcType.ADC_TYPE_Thermocouple_S,
                            TempMode = (TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(this.Place, ParameterName.ColdjunctionCompensationEnabled)
                        }
                    },
                EnableSuppressionFilter = true,
                Place = Place
            };

            // Unlike SetApplicationAdc, the result of Execute is not passed back to the caller.
            MlgClientManager.Instance.Execute(argument);
        }

        /// <summary>
        /// Forwards read module temperature
        /// </summary>
        public override void ModuleAndCjcTempReceived(double cjcTemp, double cjcTimeStamp, double moduleTemp, double moduleTimeStamp)
        {
            // Convert.ToDecimal throws OverflowException for NaN, infinity or values beyond the
            // decimal range.
            MeasurementData.CjcTemp = Convert.ToDecimal(cjcTemp);
            MeasurementData.ModuleTemp = Convert.ToDecimal(moduleTemp);

            // Timestamps are converted by formatting them to a string and parsing that string with
            // decimal.Parse, both under the current culture. A string decimal.Parse cannot read,
            // such as NaN or exponent notation, throws FormatException.
            MeasurementData.CjcTimeStamp = decimal.Parse(cjcTimeStamp.ToString());
            MeasurementData.ModuleTimeStamp = decimal.Parse(moduleTimeStamp.ToString());
        }

        /// <summary>
        /// Forwards data acquisition stopped
        /// </summary>
        public override void DataAcquisitionStopped()
        {
            // Forwards straight to the current state, which decides what the end of acquisition
            // means; State must already be set by InitializeComponents.
            this.State.DataAquisitionStopped(this);
        }

        /// <summary>
        /// Forwards new set activating
        /// </summary>
        public override void NewSetActivating()
        {
            // Forwards straight to the current state; as with the other forwarders, this needs
            // State to be non-null.
            this.State.NewSetIsBeingActivated(this);
        }


        public override void AbortApplication(ErrorCode errorCode)
        {
            // Acts at most once, and not after the application is done. ApplicationAborted is set
            // before the state is called, so a second abort raised while the state handles the
            // first one returns here without effect.
            if (!this.ApplicationIsDone && !ApplicationAborted)
            {
                ApplicationAborted = true;

                MlgLogger.Instance.WriteLogEntryAssync(String.Format("Place {0} AbortApplication in {1}", this.Place, this.ToString()), CategorySource.EconoCarbApplication,
                                                       TraceEventType.Information, PriorityFilter.High);


                State.AbortApplication(this, errorCode);
                // A broken link (the wireless receiver box connection changed) also ends post-buffering at
                // once, because no further samples are expected from it.
                if (errorCode == ErrorCode.LINK_BROKEN)
                {
                    // State is read again here, so if AbortApplication switched to another state,
                    // that new state receives PostbufferingFinished.
                    State.PostbufferingFinished(this);
                }
            }
        }

        /// <summary>
        /// Builds every component from this place's configuration, then chains them, wires their
        /// events and only then enters ReadyToMeasureState. The timers read MaxMeasurementTime and
        /// FixedDipTime, so both must be set before this runs.
        /// </summary>
        protected override void InitializeComponents()
        {
            // This one list of display value ids is shared by the four analyzers and the
            // calculator. Ids are gathered from every display entry of this place with
            // ApplicationTypeId 6, duplicates included.
            List<int> displayPositions = new List<int>();

            foreach (var displayApp in SystemConfigurator.Instance.GetCurrentApplicationDetails()[Place])
            {
                if (displayApp.ApplicationTypeId == ApplicationTypeId)
                {
                    displayApp.ModelAppDisplay.DisplayValues.ForEach(v => displayPositions.Add(v.ID));
                }
            }

            // Valid voltage limits for the thermocouple type in UsedThermocoupleType, the same
            // parameter that sets channel 1's ADC type. The two channel 0 observers below take
            // their limits from this object.
            var configSecondDip = SystemConfigurator.Instance.GetAdcGainBurnoutConfigByType
                                                             (
                                                                AdcTypeConverter.ThermoCoupleTypeToAdcType
                                                                (
                                                                (ThermoCoupleType)SystemConfigurator.Instance.
                                                                        GetParameterValue<int>(this.Place, ParameterName.UsedThermocoupleType)
                                                                )
                                                             );

            #region initialize components

            // When this timer elapses, its handler in InitializeStateMachine activates the
            // analyzers, so EconoCarbEvaluationDelay sets how long after the timer starts
            // evaluation begins.
            SignalAnalyzerSecondaryChannelDelay = new SampleTimer();
            SignalAnalyzerSecondaryChannelDelay.NumberOfSeconds = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbEvaluationDelay);
            SignalAnalyzerSecondaryChannelDelay.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            SignalAnalyzerSecondaryChannelDelay.InitializeComponent();

            // Bounds the measurement. On elapse its handler ends and deactivates all four
            // analyzers and then notifies the state.
            MaxMeasurementTimer = new SampleTimer();
            MaxMeasurementTimer.NumberOfSeconds = this.MaxMeasurementTime;
            MaxMeasurementTimer.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            MaxMeasurementTimer.InitializeComponent();

            // On elapse its handler deactivates the timer and then notifies the state through
            // FixedDipTimerExpired.
            FixedDipTimer = new SampleTimer();
            FixedDipTimer.NumberOfSeconds = this.FixedDipTime;
            FixedDipTimer.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            FixedDipTimer.InitializeComponent();

            // Watches channel 0. Its two thresholds are the same parameters used below as the
            // analyzers' valid value limits, and the settings that exist only on UsaStartDetector
            // are assigned through casts.
            StartDetectorSecondaryChannel = new UsaStartDetector();
            StartDetectorSecondaryChannel.ChannelNumber = EconoCarbApplication.ChannelNumber;
            ((UsaStartDetector)StartDetectorSecondaryChannel).MaximumTreshold = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMaximumThreshold);
            ((UsaStartDetector)StartDetectorSecondaryChannel).MinimumTreshold = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMinimumThreshold);
            StartDetectorSecondaryChannel.StartDebounce = SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EconoCarbStartDebounce);
            ((UsaStartDetector)StartDetectorSecondaryChannel).FireOnEnd = true;
            StartDetectorSecondaryChannel.InitializeComponent();

            Indexer = new SampleIndexer();
            Indexer.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            Indexer.InitializeComponent();

            // Its handler reacts only when SampleState becomes NoCJC, and it then reports a CJC
            // failure to the state.
            CjcStateMonitor = new TempSampleStateMonitor();
            CjcStateMonitor.ChannelNumber = EconoCarbApplication.ChannelNumber;
            CjcStateMonitor.InitializeComponent();

            // Two observers guard channel 0: this one by voltage, with both limits from
            // configSecondDip, and SecondaryTempChannelObserver with only the minimum. Both share
            // one ChannelOpen handler.
            SecondaryChannelObserver = new VoltageBasedChannelObserver();
            SecondaryChannelObserver.ChannelNumber = EconoCarbApplication.ChannelNumber;
            SecondaryChannelObserver.DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbChannelObserverDebounce);
            SecondaryChannelObserver.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            SecondaryChannelObserver.MaximumValidVoltage = configSecondDip.MaxValidVoltage;
            SecondaryChannelObserver.MinimumValidVoltage = configSecondDip.MinValidVoltage;
            SecondaryChannelObserver.InitializeComponent();

            PrimaryChannelObserver = new VoltageBasedChannelObserver();
            // Channel 1 is observed only here, and its ChannelOpen event goes to
            // PrimaryChannelShortCircuitDetected instead of to the state.
            PrimaryChannelObserver.ChannelNumber = 1;
            PrimaryChannelObserver.DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbChannelObserverDebounce);
            PrimaryChannelObserver.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);

            // Burnout setting 2 moves the valid window below zero. Example with
            // ShortCircuitMaximumVoltage 0.5: setting 2 gives a window from double.MinValue up to
            // -0.5, and any other setting gives 0.5 up to double.MaxValue.
            if (SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.Burnout) ==
                2)
            {
                PrimaryChannelObserver.MaximumValidVoltage = -SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.ShortCircuitMaximumVoltage);
                PrimaryChannelObserver.MinimumValidVoltage = double.MinValue;
            }
            else
            {
                PrimaryChannelObserver.MaximumValidVoltage = double.MaxValue;
                PrimaryChannelObserver.MinimumValidVoltage = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.ShortCircuitMaximumVoltage);
            }

            PrimaryChannelObserver.InitializeComponent();

            SecondaryTempChannelObserver = new TemperatureBasedChannelObserver();
            SecondaryTempChannelObserver.ChannelNumber = EconoCarbApplication.ChannelNumber;
            SecondaryTempChannelObserver.DetectDebounce = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbChannelObserverDebounce);
            SecondaryTempChannelObserver.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            SecondaryTempChannelObserver.MinimumValidVoltage = configSecondDip.MinValidVoltage;
            SecondaryTempChannelObserver.InitializeComponent();

            // Only StartToEnd and EndToStart create the analyzers, and all four always get the
            // same kind. Any other value leaves all four null, and the setup below then throws
            // NullReferenceException.
            switch (SystemConfigurator.Instance.GetParameterValue<EvaluationType>(Place, ParameterName.EconoCarbEvaluationType))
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

            // Looked up without a DataManager, unlike in GetApplicationInfo. The same type and
            // unit, the unit in LanguageEnum.ENG, go to all four analyzers.
            EvaluationTypeEntity type = EvaluationTypeEntity.SelectById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EconoCarbChannelEvaluationName));
            Unit percentUnit = Unit.GetUnitById(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EconoCarbChannelEvaluationUnit), LanguageEnum.ENG);

            // The four analyzers differ only in window height, window length and
            // EvaluationQuality. Channel, evaluation type, unit, valid range, decimals and display
            // positions are the same for all of them.
            QualityOneSignalAnalyzerSecondaryChannel.ChannelNumber = EconoCarbApplication.ChannelNumber;
            QualityOneSignalAnalyzerSecondaryChannel.EvaluationType = type;
            QualityOneSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityOneSignalAnalyzerSecondaryChannel.Unit = percentUnit;
            QualityOneSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(this.Place, ParameterName.EconoCarbWindowHeightQualityOne);
            QualityOneSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(this.Place, ParameterName.EconoCarbWindowLengthQualityOne);
            QualityOneSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityOne;
            QualityOneSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMinimumThreshold);
            QualityOneSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMaximumThreshold);
            // The number of decimals comes from the evaluation link for this evaluation type, this
            // place and ApplicationTypeId.
            QualityOneSignalAnalyzerSecondaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityOneSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId,
                                                                                                                     Place, ApplicationTypeId).NumberOfDecimals;
            QualityOneSignalAnalyzerSecondaryChannel.DisplayPositions = displayPositions;
            QualityOneSignalAnalyzerSecondaryChannel.InitializeComponent();

            // Same setup as quality one, with the QualityTwo window parameters.
            QualityTwoSignalAnalyzerSecondaryChannel.ChannelNumber = EconoCarbApplication.ChannelNumber;
            QualityTwoSignalAnalyzerSecondaryChannel.EvaluationType = type;
            QualityTwoSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityTwoSignalAnalyzerSecondaryChannel.Unit = percentUnit;
            QualityTwoSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(this.Place, ParameterName.EconoCarbWindowHeightQualityTwo);
            QualityTwoSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(this.Place, ParameterName.EconoCarbWindowLengthQualityTwo);
            QualityTwoSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityTwo;
            QualityTwoSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMinimumThreshold);
            QualityTwoSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMaximumThreshold);
            QualityTwoSignalAnalyzerSecondaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityTwoSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId,
                                                                                                                     Place, ApplicationTypeId).NumberOfDecimals;
            QualityTwoSignalAnalyzerSecondaryChannel.DisplayPositions = displayPositions;
            QualityTwoSignalAnalyzerSecondaryChannel.InitializeComponent();

            // Same setup as quality one, with the QualityThree window parameters.
            QualityThreeSignalAnalyzerSecondaryChannel.ChannelNumber = EconoCarbApplication.ChannelNumber;
            QualityThreeSignalAnalyzerSecondaryChannel.EvaluationType = type;
            QualityThreeSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityThreeSignalAnalyzerSecondaryChannel.Unit = percentUnit;
            QualityThreeSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(this.Place, ParameterName.EconoCarbWindowHeightQualityThree);
            QualityThreeSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(this.Place, ParameterName.EconoCarbWindowLengthQualityThree);
            QualityThreeSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityThree;
            QualityThreeSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMinimumThreshold);
            QualityThreeSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMaximumThreshold);
            QualityThreeSignalAnalyzerSecondaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityThreeSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId,
                                                                                                                      Place, ApplicationTypeId).NumberOfDecimals;
            QualityThreeSignalAnalyzerSecondaryChannel.DisplayPositions = displayPositions;
            QualityThreeSignalAnalyzerSecondaryChannel.InitializeComponent();

            // Same setup as quality one, with the QualityFour window parameters.
            QualityFourSignalAnalyzerSecondaryChannel.ChannelNumber = EconoCarbApplication.ChannelNumber;
            QualityFourSignalAnalyzerSecondaryChannel.EvaluationType = type;
            QualityFourSignalAnalyzerSecondaryChannel.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            QualityFourSignalAnalyzerSecondaryChannel.Unit = percentUnit;
            QualityFourSignalAnalyzerSecondaryChannel.WindowHeight = SystemConfigurator.Instance.GetParameterValue<double>(this.Place, ParameterName.EconoCarbWindowHeightQualityFour);
            QualityFourSignalAnalyzerSecondaryChannel.WindowLength = SystemConfigurator.Instance.GetParameterValue<double>(this.Place, ParameterName.EconoCarbWindowLengthQualityFour);
            QualityFourSignalAnalyzerSecondaryChannel.EvaluationQuality = EvaluatedResultQuality.QualityFour;
            QualityFourSignalAnalyzerSecondaryChannel.MinimumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMinimumThreshold);
            QualityFourSignalAnalyzerSecondaryChannel.MaximumValidValue = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMaximumThreshold);
            QualityFourSignalAnalyzerSecondaryChannel.NumberOfDecimals = EvaluationLink.GetEvaluationLink(QualityFourSignalAnalyzerSecondaryChannel.EvaluationType.EvaluationTypeId,
                                                                                                                     Place, ApplicationTypeId).NumberOfDecimals;
            QualityFourSignalAnalyzerSecondaryChannel.DisplayPositions = displayPositions;
            QualityFourSignalAnalyzerSecondaryChannel.InitializeComponent();

            // Records only channel 0, with pre- and post-buffer sizes from configuration. Its
            // MeasurementEnd event later tells the state that post-buffering finished.
            Recorder = new MeasurementRecorder();
            Recorder.Measurement = this.MeasurementData;
            Recorder.PostBufferSize = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbPostbufferSize);
            Recorder.PreBufferSize = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbPrebufferSize);
            Recorder.SampleInterval = SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.SampleInterval);
            Recorder.ChannelNumberToRecord = new List<int>() { EconoCarbApplication.ChannelNumber };
            Recorder.InitializeComponent();

            // Sends data for channel 0 only. The blue lamp flag is read from the current basic
            // setup once, here.
            Propagator = new MeasurementPropagator();
            Propagator.BlueLampEnabled = BasicSetup.GetCurrentSetup().BlueLampEnabled;
            Propagator.Place = this.Place;
            Propagator.ChannelNumbers = new List<int>() { EconoCarbApplication.ChannelNumber };
            Propagator.InitializeComponent();

            // Not part of the component chain. It is fed by SecondaryChannelEvaluationFound and
            // PostCalculate, and only PostCalculate runs it.
            Calculator = new PostCalculator();
            Calculator.Formulas = SystemConfigurator.Instance.GetFormulas(SystemConfigurator.Instance.GetParameterValue<int>(Place, ParameterName.EconOCarbApplicationFormulaId), Place);
            Calculator.DisplayPositions = displayPositions;
            Calculator.Place = this.Place;
            Calculator.Initialize();

            #endregion

            // Chaining and event wiring come after every component exists, since both reference
            // all the components built above.
            InitializeComponentChain();
            InitializeStateMachine();

            // Because the first state is entered last, its OnEnter runs on an application whose
            // components and handlers are all in place.
            this.State = new Cynerix.MultilabGlobal.Service.EconoCarbApplication.State.ReadyToMeasureState();

            // In simulation the parameter set and place config set ids are left as they are.
            if (Place != Places.Simulation)
            {
                MeasurementData.UsedParamSetId = SystemConfigurator.Instance.GetCurrentParamSetId(Place);
                MeasurementData.UsedPlaceConfigSetId = SystemConfigurator.Instance.GetCurrentPlaceConfigSetId(Place);
            }
        }

        protected override void VerifyGreenLampState()
        {
            // Acts only while ready to measure: it resends the probe type with red and yellow
            // blinking and the other lamps off. In any other state nothing is sent.
            if (this.State is Cynerix.MultilabGlobal.Service.EconoCarbApplication.State.ReadyToMeasureState)
            {
                var argument = new MlgOperationArgumentResendProbeAndLamps();
                argument.Lamps = new Lamps()
                {
                    Green = OnOffState.Off,
                    Blue = OnOffState.Off,
                    Red = OnOffState.Blinking,
                    HornOrBlueLamp = OnOffState.Off,
                    Yellow = OnOffState.Blinking
                };
                argument.Place = this.Place;
                argument.ProbeType = this.Probe;
                MlgClientManager.Instance.Execute(argument);
            }
        }

        #endregion

        #region private methods

        private void InitializeComponentChain()
        {
            // Passes 15 components to PrepareComponentChain in this order: every component built
            // in InitializeComponents except Calculator.
            PrepareComponentChain(
            StartDetectorSecondaryChannel,
            SignalAnalyzerSecondaryChannelDelay,
            MaxMeasurementTimer,
            FixedDipTimer,
            Indexer,
            Recorder,
            Propagator,
            CjcStateMonitor,
            SecondaryChannelObserver,
            PrimaryChannelObserver,
            SecondaryTempChannelObserver,
            QualityOneSignalAnalyzerSecondaryChannel,
            QualityTwoSignalAnalyzerSecondaryChannel,
            QualityThreeSignalAnalyzerSecondaryChannel,
            QualityFourSignalAnalyzerSecondaryChannel);
        }

        private void InitializeStateMachine()
        {
            #region Connector stuff
            // Bind State machine events to state object

            StartDetectorSecondaryChannel.StartDetected += new StartDetectorBase.StartIsDetectedEventHandler((started) =>
            {
                // The detector is deactivated before the state is told, so the state handler runs
                // with the detector already off.
                StartDetectorSecondaryChannel.Deactivate();

                this.State.StartDetectedSecondaryChannel(this);
            });

            CjcStateMonitor.TempSampleStateChanged += new TempSampleStateMonitor.TempSampleStateChangedHandler((o, cjcState) =>
            {
                // The cjcState argument is not used. The handler reads CjcStateMonitor.SampleState
                // and ignores every change other than one to NoCJC.
                if (CjcStateMonitor.SampleState == TmpSampleState.NoCJC)
                {
                    CjcStateMonitor.Deactivate();
                    this.State.CjcFailure(this);
                }
            });

            MaxMeasurementTimer.SampleTimerElapsed += new SampleTimer.SampleTimerElapsedEventHandler(() =>
            {
                // On elapse the four analyzers are told that the measurement is done while still
                // active, then all four are deactivated, and only then does the state hear that
                // the timer expired.
                MaxMeasurementTimer.Deactivate();

                QualityFourSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                QualityOneSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                QualityThreeSignalAnalyzerSecondaryChannel.MeasurementIsDone();
                QualityTwoSignalAnalyzerSecondaryChannel.MeasurementIsDone();

                QualityOneSignalAnalyzerSecondaryChannel.Deactivate();
                QualityTwoSignalAnalyzerSecondaryChannel.Deactivate();
                QualityThreeSignalAnalyzerSecondaryChannel.Deactivate();
                QualityFourSignalAnalyzerSecondaryChannel.Deactivate();

                this.State.MaximumMeasurementTimerExpired(this);
            });

            FixedDipTimer.SampleTimerElapsed += new SampleTimer.SampleTimerElapsedEventHandler(() =>
            {
                FixedDipTimer.Deactivate();

                this.State.FixedDipTimerExpired(this);
            });


            // All four analyzers share SecondaryChannelEvaluationFound, which deactivates the one
            // that fired.
            QualityOneSignalAnalyzerSecondaryChannel.EvaluationFound += new SignalAnalyzerBase.EvaluationIsFoundEventHandler(SecondaryChannelEvaluationFound);
            QualityTwoSignalAnalyzerSecondaryChannel.EvaluationFound += new SignalAnalyzerBase.EvaluationIsFoundEventHandler(SecondaryChannelEvaluationFound);
            QualityThreeSignalAnalyzerSecondaryChannel.EvaluationFound += new SignalAnalyzerBase.EvaluationIsFoundEventHandler(SecondaryChannelEvaluationFound);
            QualityFourSignalAnalyzerSecondaryChannel.EvaluationFound += new SignalAnalyzerBase.EvaluationIsFoundEventHandler(SecondaryChannelEvaluationFound);

            // Quality 1 always starts. Qualities 2 to 4 start only when EconOCarbCurveGradingEnabled is set.
            // Otherwise their results are never produced.
            SignalAnalyzerSecondaryChannelDelay.SampleTimerElapsed += new SampleTimer.SampleTimerElapsedEventHandler(() =>
            {
                SignalAnalyzerSecondaryChannelDelay.Deactivate();

                //start the quality signal analyzer first
                QualityOneSignalAnalyzerSecondaryChannel.Activate();

                //if we need all the results -> start the additional signal analyzers
                if (SystemConfigurator.Instance.GetParameterValue<bool>(Place, ParameterName.EconOCarbCurveGradingEnabled))
                {
                    QualityTwoSignalAnalyzerSecondaryChannel.Activate();
                    QualityThreeSignalAnalyzerSecondaryChannel.Activate();
                    QualityFourSignalAnalyzerSecondaryChannel.Activate();
                }
            });

            // Either channel 0 observer leads to the same wire-break handling; channel 1 has its
            // own handler.
            SecondaryChannelObserver.ChannelOpen += new ChannelObserverBase.ChannelOpenEventHandler(SecondaryChannelObserver_ChannelOpen);
            SecondaryTempChannelObserver.ChannelOpen += new ChannelObserverBase.ChannelOpenEventHandler(SecondaryChannelObserver_ChannelOpen);
            PrimaryChannelObserver.ChannelOpen += new ChannelObserverBase.ChannelOpenEventHandler(PrimaryChannelShortCircuitDetected);

            Recorder.MeasurementEnd += new MeasurementRecorder.MeasurementEndEventHandler(() =>
            {
                // Forwarded as is. AbortApplication can also send PostbufferingFinished, for
                // LINK_BROKEN, without waiting for this event.
                this.State.PostbufferingFinished(this);
            });

            #endregion Connector stuff

        }

        /// <summary>
        /// Handles a short circuit on channel 1 itself, without passing it to the state. The wire
        /// break is fired for ChannelNumber, channel 0, the channel the rest of the application
        /// evaluates.
        /// </summary>
        private void PrimaryChannelShortCircuitDetected()
        {
            //stop any futher data processing, no component should be active during break
            StopProcessingSamples();

            // All four named lamps are switched on, unlike the blinking pattern that
            // VerifyGreenLampState sends while ready to measure.
            Propagator.SendLampState(new Lamps()
            {
                Green = OnOffState.On,
                Red = OnOffState.On,
                Yellow = OnOffState.On,
                Blue = OnOffState.On
            }, OnOffState.On);

            //break will inform all components on measurement break, and fire Wire-Break event
            //send warning is set to false, because its the second channel which wires warning should be displayed for
            FireWireBreak(ChannelNumber, true, false);
        }

        /// <summary>
        /// Shared by both channel 0 observers. Whichever one fires, both are deactivated before the
        /// state is told through WireBreakSecondaryChannel.
        /// </summary>
        private void SecondaryChannelObserver_ChannelOpen()
        {
            SecondaryChannelObserver.Deactivate();
            SecondaryTempChannelObserver.Deactivate();
            this.State.WireBreakSecondaryChannel(this);
        }

        /// <summary>
        /// Every sender is deactivated, whatever its result. Only quality-one results at or above
        /// EconoCarbMinimumThreshold are kept; all other results, including every result from
        /// qualities two to four, are dropped. Example with a threshold of 1.5: a quality-one value
        /// of 1.5 is recorded, sent and reported, while 1.4 leaves Calculator.EvaluatedResults
        /// unchanged.
        /// </summary>
        private void SecondaryChannelEvaluationFound(SignalAnalyzerBase sender, EvaluatedResult result)
        {

            //deactivate this SINGLE sender
            sender.Deactivate();

            //only quality 1 evaluation gets checked for minimum value
            if (result.Quality == EvaluatedResultQuality.QualityOne &&
                result.Value >= SystemConfigurator.Instance.GetParameterValue<double>(Place, ParameterName.EconoCarbMinimumThreshold))
            {
                // The accepted result goes to the recorder, to the calculator's input list and to
                // clients before the state is told, so the state handler sees it already stored.
                Recorder.AddEvaluatedResultToChannel(result.ChannelNumber, result);
                Calculator.EvaluatedResults.Add(result);
                Propagator.SendEvaluatedResult(result);
                this.State.EvaluationFoundSecondaryChannel(this);
            }
        }


        /// <summary>
        /// External events are ignored by this application.
        /// </summary>
        public override void ExternalEventOccured(ExternalEvent occuredEvent)
        {
        }
       
        #endregion
    }
}
