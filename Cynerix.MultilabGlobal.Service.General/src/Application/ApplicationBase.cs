using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Module;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Xml.Serialization;
using Cynerix.MultilabGlobal.Service.General.Interface;

namespace Cynerix.MultilabGlobal.Service.General.Application
{
    /// <summary>
    /// Base class of all applications
    /// </summary>
    public abstract class ApplicationBase
    {
        #region Fields

        /// <summary>
        /// This is a guid to distinguish multiple applications of same type from each other
        /// </summary>
        public Guid UniqueApplicationGuid = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the ApplicationIsDone.
        /// </summary>
        /// <value>
        /// The is application done.
        /// </value>
        [System.CLSCompliant(false)]
        protected volatile bool ApplicationIsDone = false;

        /// <summary>
        /// Gets or sets a value indicating whether ApplicationAborted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if ApplicationAborted; otherwise, <c>false</c>.
        /// </value>
        [System.CLSCompliant(false)]
        protected volatile bool ApplicationAborted = false;

        /// <summary>
        /// Samples counter
        /// </summary>
        private uint _sampleCounter;

        /// <summary>
        /// Turns true after 30 processed samples and stays true; it enables the periodic green lamp
        /// check in SampleArrived.
        /// </summary>
        private bool _verifyGreenLampState = false;

        /// <summary>
        /// Counts only processed samples. It keeps counting after the threshold; as a uint it wraps
        /// past uint.MaxValue, which would leave the flag set anyway.
        /// </summary>
        private uint _verifyGreenLampStateCounter = 0;

        #endregion Fields

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationBase" /> class.
        /// </summary>
        /// <param name="place">The place.</param>
        protected ApplicationBase(Places place)
        {
            // The place is fixed for the life of the instance; the red lamp ownership and events
            // are all tied to it.
            this.Place = place;
        }

        #endregion Constructor/Destructor

        #region Abstract Members

        /// <summary>
        /// Validates the parameters of the application.
        /// </summary>
        protected abstract void ValidateParameters();

        /// <summary>
        /// Initializes the components of the application.
        /// </summary>
        protected abstract void InitializeComponents();

        /// <summary>
        /// Sends the application info to all clients.
        /// </summary>
        public abstract void SendApplicationInfoToClients();

        /// <summary>
        /// Verifies the state of the green lamp.
        /// </summary>
        protected abstract void VerifyGreenLampState();

        /// <summary>
        /// Sends the recorded measurement data to the given client.
        /// </summary>
        /// <param name="client">The client.</param>
        public abstract void SendRecordedMeasurementDataToClient(IMeasurementCallbackHandler client);

        /// <summary>
        /// Sets the ADC settings of the application.
        /// </summary>
        public abstract bool SetApplicationAdc();

        /// <summary>
        /// Resets the ADC settings.
        /// </summary>
        public abstract void ResetAdc();

        /// <summary>
        /// Aborts the application.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        public abstract void AbortApplication(ErrorCode errorCode);

        /// <summary>
        /// Called when an external event occured.
        /// </summary>
        /// <param name="occuredEvent">The occured event.</param>
        public abstract void ExternalEventOccured(ExternalEvent occuredEvent);

        #endregion Abstract Members

        #region Properties

        /// <summary>
        /// Gets or sets the applications current probe
        /// </summary>
        /// <value>
        /// The probe.
        /// </value>
        public ProbeType Probe { get; set; }

        /// <summary>
        /// This is set to true if the probe type was read from Level 2
        /// otherwise false if probe was detected using hot detect
        /// </summary>
        public bool ProbeTypeFromLevel2 { get; set; }

        /// <summary>
        /// Gets the measuring place, the application is instantiated for
        /// </summary>
        /// <value>
            /// The place.
        /// </value>
        public Places Place { get; }

        /// <summary>
        /// Gets or sets the first component of the application.
        /// </summary>
        /// <value>
        /// The first component.
        /// </value>
        public IComponentBase FirstComponent { get; private set; }

        /// <summary>
        /// Gets the current measurement.
        /// </summary>
        /// <value>
        /// The measurement
        /// </value>
        public Measurement MeasurementData { get; } = new Measurement() { TempMode = SystemConfigurator.Instance.GetCurrentTemperatureMode() };

        /// <summary>
        /// Defaults to true; nothing in this class reads it.
        /// </summary>
        public bool StoreMeasurement { get; set; } = true;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Adds an insulation check to the current measurement.
        /// </summary>
        /// <param name="insulationCheck">The insulation check.</param>
        public void SetInsulationCheck(MeasurementInsulationCheck insulationCheck)
        {
            MlgLogger.Instance.WriteLogEntryAssync(String.Format("Add insulation data (Place={0}|Time={1:T}|ResistanceCH0={2}|ResistanceCH1={3}|Insulation={4}", this.Place, insulationCheck.MeasuredTime, insulationCheck.ResistanceChannel0, insulationCheck.ResistanceChannel1, insulationCheck.InsulationValue), CategorySource.GeneralService, TraceEventType.Information, PriorityFilter.HeavyLoad | PriorityFilter.IoCommunication | PriorityFilter.Application);
            // Checks are added in call order, and no duplicate check is made.
            this.MeasurementData.InsulationChecks.Add(insulationCheck);
        }

        /// <summary>
        /// Initializes the application.
        /// </summary>
        /// <exception cref="NotProperlyInitializedException">First component of an application needs to be set</exception>
        public void InitializeApplication()
        {
            // Validation runs outside the try, so its exceptions reach the caller as they are. Any
            // failure in InitializeComponents is logged and replaced by
            // NotProperlyInitializedException, and the original exception is not kept as the inner
            // exception.
            this.ValidateParameters();
            try
            {
                this.InitializeComponents();
            }
            catch (System.Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, string.Format("Place {0} InitializeComponents failed during InitializeApplication in ApplicationBase", Place), System.Diagnostics.TraceEventType.Information, PriorityFilter.HeavyLoad | PriorityFilter.IoCommunication | PriorityFilter.Application);

                throw new Cynerix.MultilabGlobal.Service.General.Exception.NotProperlyInitializedException("First component of an application needs to be set");
            }
            // A successful InitializeComponents must still have called PrepareComponentChain;
            // without a first component, samples would go nowhere.
            if (this.FirstComponent == null)
            {
                throw new Cynerix.MultilabGlobal.Service.General.Exception.NotProperlyInitializedException("First component of an application needs to be set");
            }
        }

        /// <summary>
        /// This method MUST be called to prevent other components from receiving samples when the
        /// measurement has been stopped but the VBSample MeasurementOver-flag was not set
        /// </summary>
        public void StopProcessingSamples()
        {
            // This cannot be undone: nothing in this class sets the flag back to true, so once it
            // is cleared no later sample reaches FirstComponent.
            _processSamples = false;
        }

        /// <summary>
        /// The last received sample
        /// </summary>
        public Sample.Sample CurrentSample { get; private set; }

        /// <summary>
        /// Sends the sample to the first component of the application.
        /// </summary>
        /// <param name="sample">The sample.</param>
        public void SampleArrived(Sample.Sample sample)
        {
            // CurrentSample is updated even when processing is stopped, so it always holds the
            // last sample received.
            this.CurrentSample = sample;

            if (_processSamples)
            {
                ++this._sampleCounter;
                ++this._verifyGreenLampStateCounter;

                this.FirstComponent?.SampleArrived(sample);

                if (this._verifyGreenLampStateCounter >= 30)
                {
                    this._verifyGreenLampState = true;
                }

                if (this._verifyGreenLampState)
                {
                    if (this._sampleCounter % 10 == 0)
                    {
                        // _processSamples is checked again because the component chain above may
                        // have stopped processing while it handled this sample, and the lamp must
                        // not be checked after the stop.
                        if (_processSamples)
                        {
                            VerifyGreenLampState();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the new client.
        /// </summary>
        /// <param name="client">The client.</param>
        public void UpdateNewClient(IMeasurementCallbackHandler client)
        {
            this.SendRecordedMeasurementDataToClient(client);
        }

        /// <summary>
        /// Called when the samples recorded around the probe detection arrived.
        /// </summary>
        public virtual void ProbeDetectionBufferArrived(List<InstrumentSample> samplesBeforeDetection, List<InstrumentSample> samplesAfterDetection)
        {
        }

        /// <summary>
        /// True until StopProcessingSamples is called. It gates both passing samples to the
        /// component chain and the green lamp check.
        /// </summary>
        private bool _processSamples = true;

        #region FireWireBreak

        /// <summary>
        /// Delegate for WireBreak (applications need to listen when a sensor is unconnected)
        /// </summary>
        /// <param name="place">Place on which event occoured.</param>
        /// <param name="application">Application on which event occoured.</param>
        public delegate void WireBreakEventHandler(Places place, ApplicationBase application, int channelNumber, bool waitForProbeRemoval);

        /// <summary>
        /// Event if sensor is unconnected.
        /// </summary>
        public event WireBreakEventHandler WireBreak;

        /// <summary>
        /// Determine that the sensor has got no connection to the device. Triggers the WireBreakEventHandler-Event.
        /// </summary>
        public void FireWireBreak(int channelNumber, bool resetAdcSettings = true, bool waitForProbeRemoval = true)
        {
            MlgLogger.Instance.WriteLogEntryAssync($"{GetType().Name}.{nameof(FireWireBreak)}", CategorySource.GeneralService, TraceEventType.Information, PriorityFilter.Level2 | PriorityFilter.Application);

            // The ADC is reset before handlers run, so listeners see the reset state. Callers that
            // need to keep the ADC settings pass false.
            if (resetAdcSettings)
            {
                this.ResetAdc();
            }

            if (this.WireBreak != null)
            {
                this.WireBreak(this.Place, this, channelNumber, waitForProbeRemoval);
            }
        }

        #endregion FireWireBreak

        #region ModuleAndCjcTempReceived

        /// <summary>
        /// Called when the module and cold junction temperatures were received.
        /// </summary>
        public virtual void ModuleAndCjcTempReceived(double cjcTemp, double cjcTimeStamp, double moduleTemp, double moduleTimeStamp)
        {
        }

        #endregion ModuleAndCjcTempReceived

        #region DataAcquisitionStopped

        /// <summary>
        /// Called when the data acquisition stopped outside of an measurement tick occoured
        /// </summary>
        public virtual void DataAcquisitionStopped()
        {
        }

        #endregion DataAcquisitionStopped

        #region NewSetActivating

        /// <summary>
        /// Called when data acquisition re-starts for the new progress
        /// </summary>
        public virtual void NewSetActivating()
        {
        }

        #endregion NewSetActivating

        #region SimulationDataStopped

        /// <summary>
        /// Called when the send simulation data thread was finished. This means that a call to AbortApplication is made.
        /// </summary>
        public void SimulationDataStopped()
        {
            // The measurement records a simulation data error, while the abort itself uses
            // LINK_BROKEN.
            this.MeasurementData.MeasurementErrorCode = ErrorCode.SIMULATION_DATA_ERROR;
            this.AbortApplication(ErrorCode.LINK_BROKEN);
        }

        #endregion SimulationDataStopped

        #region LinkDataSourceToMeasurement

        /// <summary>
        /// Retrieve correct Data Source from SystemConfigurator,
        /// and link it to the current Measurement data.
        /// </summary>
        public void LinkDataSourceToMeasurement()
        {
            // Without data source info for this place, the measurement is marked Unknown and its
            // module identifier is cleared, so no values from an earlier link stay behind.
            DataSourceInfo dataSourceInfo = SystemConfigurator.Instance.GetDataSourceInfo(this.Place);
            if (dataSourceInfo != null)
            {
                MeasurementData.DataSourceType = dataSourceInfo.DataSourceType;
                MeasurementData.DataSourceModuleIdentifier = dataSourceInfo.ModuleIdentifier;
            }
            else
            {
                MeasurementData.DataSourceType = DataSourceType.Unknown;
                MeasurementData.DataSourceModuleIdentifier = null;
            }
        }

        #endregion LinkDataSourceToMeasurement

        #region FireApplicationDone

        /// <summary>
        /// Delegate for ApplicationDone
        /// </summary>
        /// <param name="place">Place on which event occoured.</param>
        /// <param name="application">Application on which event occoured.</param>
        public delegate void ApplicationWaitingForProbeRemoval(Places place, ApplicationBase application);

        /// <summary>
        /// This Event is fires if the Done-Pin is swithed on the Module.
        /// </summary>
        public event ApplicationWaitingForProbeRemoval ApplicationDone;

        /// <summary>
        /// Called when [application done].
        /// </summary>
        public void FireApplicationDone()
        {
            // Set before the event is raised, so handlers already see the application as done.
            this.ApplicationIsDone = true;

            MlgLogger.Instance.WriteLogEntryAssync(
                $"Application done event raised on place {Place}",
                CategorySource.GeneralService, TraceEventType.Information, PriorityFilter.DataSource | PriorityFilter.Application);

            if (this.ApplicationDone != null)
            {
                this.ApplicationDone(Place, this);
            }
        }

        #endregion FireApplicationDone

        /// <summary>
        /// Links each component's TransmitSample to the SampleArrived of the next one, in the order
        /// given, so samples flow through the chain in argument order. The first component becomes
        /// the entry point. Calling this again adds more handlers and does not remove the links
        /// made before.
        /// </summary>
        protected void PrepareComponentChain(params IComponentBase[] components)
        {
            if (components != null)
            {
                // The last component gets no successor, so its TransmitSample is not wired to
                // anything here.
                for (int i = 0; i + 1 < components.Length; i++)
                {
                    components[i].TransmitSample += new ComponentBase.DoTransmitSampleEventHandler(components[i + 1].SampleArrived);
                }
                // An empty array throws here (IndexOutOfRangeException); a null array leaves
                // FirstComponent unset, so InitializeApplication then fails.
                this.FirstComponent = components[0];
            }
        }

        #region Error Handling

        /// <summary>
        /// Generic error handling procedure for traffic lamps. This procedure handles semaphore patterns for
        /// a variant of possible error situation. Derived application classes need to override the different
        /// ApplicationError-methods and call this base implementation.
        /// </summary>
        /// <param name="actionAutomationDataMode"></param>
        /// <param name="actionAutomationDataModePulsating"></param>
        /// <param name="actionBlinkingMode"></param>
        /// <param name="redLampTime"></param>
        /// <param name="greenState"></param>
        /// <param name="yellowState"></param>
        /// <param name="leaveBlueOn"></param>
        public void ApplicationErrorOccured(Action<Lamps, OnOffState, AutomationDataMode> actionAutomationDataMode, Action<Places, byte> actionAutomationDataModePulsating,
            Action<OnOffState> actionBlinkingMode, double redLampTime, OnOffState greenState, OnOffState yellowState, bool leaveBlueOn = false)
        {
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} ApplicationErrorOccured in {1}", Place, this.ToString()), CategorySource.GeneralService, TraceEventType.Information, PriorityFilter.HeavyLoad | PriorityFilter.IoCommunication | PriorityFilter.Application);
            // if switch to another app with red lamp error, when completely stopped->kill errapp
            RedLampControlManager.SetMaster(Place, UniqueApplicationGuid);

            // set green and yellow immediately
            var lampStates = new Lamps()
            {
                Green = greenState,
                Yellow = yellowState,
                Red = OnOffState.UnChanged,
                Blue = leaveBlueOn ? OnOffState.On : OnOffState.Off
            };

            // The red lamp is left UnChanged here because the blinking thread below controls it;
            // only green, yellow and blue are set at once.
            actionAutomationDataMode(lampStates, OnOffState.UnChanged, AutomationDataMode.All);

            // set red automation Data mode --> blinking Lamp --> is executed in own thread !!
            actionAutomationDataModePulsating(Place, 3);

            // Lamp updates from the blinking thread never drive the wireless display.
            AutomationDataMode automationModeAllWithoutDisplay = AutomationDataMode.All.SetWirelessDisplay(false);
            // The red lamp toggles five times over redLampTime, so each step lasts a fifth of it.
            // Example: redLampTime 2.5 gives 0.5 s per step and five steps, starting On: On, Off,
            // On, Off, On.
            double toggleValue = redLampTime / 5d;

            // Runs on a pool thread so the caller returns at once; the loop blocks for about
            // redLampTime seconds in total. Each pass checks that this application still owns the
            // red lamp, so a newer application that called SetMaster stops this sequence from
            // overwriting its lamps.
            Task.Run(() =>
            {
                MlgLogger.Instance.WriteLogEntryAssync("Red lamp blinking error thread started", CategorySource.Level2, TraceEventType.Information, PriorityFilter.DataSource | PriorityFilter.Application);
                actionBlinkingMode(OnOffState.On);
                OnOffState redLampOnOffState = OnOffState.On;
                for (int i = 0; i < 5; i++)
                {
                    // If ownership is lost, the pass skips both the output and the sleep, so the
                    // remaining passes finish at once and nothing more is written.
                    if (RedLampControlManager.GetMaster(Place).Equals(UniqueApplicationGuid))
                    {
                        actionAutomationDataMode(new Lamps()
                        {
                            Green = OnOffState.UnChanged,
                            Yellow = OnOffState.UnChanged,
                            Red = redLampOnOffState,
                            Blue = OnOffState.UnChanged
                        },
                        redLampOnOffState, i == 0 ? automationModeAllWithoutDisplay : automationModeAllWithoutDisplay.SetStatus(false));
                        redLampOnOffState = redLampOnOffState == OnOffState.On ? OnOffState.Off : OnOffState.On;
                        System.Threading.Thread.Sleep((int)(toggleValue * 1000));
                    }
                }

                // Final switch-off runs only if this application still owns the red lamp, so it
                // cannot turn off a red lamp another application has just set.
                if (RedLampControlManager.GetMaster(Place).Equals(UniqueApplicationGuid))
                {
                    actionAutomationDataMode(new Lamps()
                    {
                        Green = OnOffState.UnChanged,
                        Yellow = OnOffState.UnChanged,
                        Red = OnOffState.Off,
                    },
                    OnOffState.Off, automationModeAllWithoutDisplay);
                    actionBlinkingMode(OnOffState.Off);
                }
                return;
            });
        }

        /// <summary>
        /// generic method if the application succeeded and shall end
        /// </summary>
        /// <param name="redLampTime"></param>
        /// <param name="hornTime"></param>
        /// <param name="outputMethod"></param>
        /// <param name="onMode"></param>
        public virtual void ApplicationEndLamp(double redLampTime, double hornTime, Action<Lamps, OnOffState, AutomationDataMode> outputMethod, AutomationDataMode onMode)
        {
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Place {0} ApplicationEndLamp in {1}", Place, this.ToString()), CategorySource.GeneralService, TraceEventType.Information, PriorityFilter.HeavyLoad | PriorityFilter.IoCommunication | PriorityFilter.Application);
            // if switch to another app with red lamp error, when completely stopped->kill errapp
            RedLampControlManager.SetMaster(Place, UniqueApplicationGuid);

            // red always on, others off
            outputMethod(new Lamps()
            {
                Green = OnOffState.Off,
                Red = OnOffState.On,
                Yellow = OnOffState.Off,
                Blue = OnOffState.Off,
            }, OnOffState.On, onMode);

            // red lamp timer
            Timer redLampTimer = new Timer(redLampTime * 1000);
            // One-shot timer: it fires once after redLampTime seconds, stops and disposes itself.
            // Red and blue go off only if this application still owns the red lamp.
            redLampTimer.AutoReset = false;
            redLampTimer.Elapsed += (_, __) =>
            {
                redLampTimer.Stop();
                if (RedLampControlManager.GetMaster(Place).Equals(UniqueApplicationGuid))
                {
                    outputMethod(new Lamps()
                    {
                        Green = OnOffState.UnChanged,
                        Red = OnOffState.Off,
                        Yellow = OnOffState.UnChanged,
                        Blue = OnOffState.Off,
                    },
                    OnOffState.UnChanged, AutomationDataMode.All);
                }
                redLampTimer.Dispose();
            };

            redLampTimer.Start();

            // horn timer
            Timer hornTimer = new Timer(hornTime * 1000);
            // The horn timer runs on its own: it passes OnOffState.Off as the second output
            // argument after hornTime seconds and leaves all lamps as they are. The two timers do
            // not depend on each other, so the horn can stop before or after the red lamp.
            hornTimer.AutoReset = false;
            hornTimer.Elapsed += (_, __) =>
            {
                hornTimer.Stop();
                if (RedLampControlManager.GetMaster(Place).Equals(UniqueApplicationGuid))
                {
                    outputMethod(new Lamps()
                    {
                        Green = OnOffState.UnChanged,
                        Red = OnOffState.UnChanged,
                        Yellow = OnOffState.UnChanged,
                        Blue = OnOffState.UnChanged,
                    }, OnOffState.Off, AutomationDataMode.All);
                }
                hornTimer.Dispose();
            };
            hornTimer.Start();
        }

        #endregion Error Handling

        #region Result Calculation

        /// <summary>
        /// Returns a list of Results that should be available for current application including formulas and evaluations.
        /// </summary>
        /// <param name="positions">List of possible positions that are available for current application.</param>
        /// <param name="formulas">The formulas.</param>
        /// <param name="evaluations">The evaluations.</param>
        /// <returns>List of available results.</returns>
        protected List<ResultBase> GetAvailableResultsList(List<DisplayVariableType> positions, List<Formula> formulas,
            Dictionary<EvaluationTypeEntity, Unit> evaluations)
        {
            List<ResultBase> retVal = new List<ResultBase>();
            // One entry is added for every position, in order. A null is added when no formula or
            // evaluation matches, so the list stays aligned with positions and callers must allow
            // for null entries.
            positions.ForEach(v =>
            {
                ResultBase r = null;
                if (v.IsFormulaType)
                {
                    Formula formula = formulas.Find(f => f.EvaluationType.EvaluationTypeId == v.ID);
                    if (formula != null)
                    {
                        r = new CalculatedResult
                        {
                            DisplayName = formula.DisplayName,
                            Unit = formula.Unit,
                            State = ResultState.Unkown
                        };
                    }
                }
                else
                {
                    // The loop does not stop at a match; if several evaluation keys share the ID,
                    // the last one wins.
                    foreach (var entry in evaluations)
                    {
                        if (v.ID == entry.Key.EvaluationTypeId)
                        {
                            r = new EvaluatedResult
                            {
                                DisplayName = entry.Key.Description,
                                Unit = entry.Value,
                                State = ResultState.Unkown
                            };
                        }
                    }
                }

                retVal.Add(r);
            });

            return retVal;
        }

        /// <summary>
        /// Gets the available results.
        /// </summary>
        /// <param name="applicationTypeId">The application type id.</param>
        /// <param name="scoreboardEvaluationLinks">The scoreboard evaluation links.</param>
        /// <param name="formulas">The formulas.</param>
        /// <param name="evaluations">The evaluations.</param>
        /// <returns></returns>
        protected List<ScoreboardResultInfo> GetScoreboardDisplayResultsList(int applicationTypeId,
            List<ScoreboardEvaluationLink> scoreboardEvaluationLinks, List<Formula> formulas, Dictionary<EvaluationTypeEntity, Unit> evaluations)
        {
            // Only links for the given application type are used. Evaluations take priority over
            // formulas with the same ID, and links with neither are dropped, so unlike
            // GetAvailableResultsList this list can be shorter than its input.
            ScoreboardEvaluationLink[] links = scoreboardEvaluationLinks.Where(l => l.ApplicationTypeId == applicationTypeId).ToArray();
            List<ScoreboardResultInfo> r = new List<ScoreboardResultInfo>();
            foreach (var scoreboardEvaluationLink in links)
            {
                var result = new ScoreboardResultInfo()
                {
                    EvaluationId = scoreboardEvaluationLink.EvaluationTypeId,
                    AreaId = scoreboardEvaluationLink.AreaId,
                    DisplaySequence = scoreboardEvaluationLink.DisplaySequenceId,
                    Color = (ScoreboardResultColor)(byte)scoreboardEvaluationLink.Color,
                    NumberOfDecimals = scoreboardEvaluationLink.NumberOfDecimals,
                };
                EvaluationTypeEntity evaluation = evaluations.Select(e => e.Key).FirstOrDefault(e => e.EvaluationTypeId == scoreboardEvaluationLink.EvaluationTypeId);
                if (evaluation != null)
                {
                    // The key comes from the dictionary itself, so this lookup finds it.
                    Unit unit = evaluations[evaluation];
                    result.Result = new EvaluatedResult
                    {
                        DisplayName = scoreboardEvaluationLink.AlternativeResultName,
                        Unit = unit,
                        NumberOfDecimals = scoreboardEvaluationLink.NumberOfDecimals
                    };
                    r.Add(result);
                }
                else
                {
                    Formula formula = formulas.FirstOrDefault(f => f.EvaluationType.EvaluationTypeId == scoreboardEvaluationLink.EvaluationTypeId);
                    if (formula != null)
                    {
                        result.Result = new CalculatedResult
                        {
                            DisplayName = scoreboardEvaluationLink.AlternativeResultName,
                            Unit = formula.Unit,
                            NumberOfDecimals = scoreboardEvaluationLink.NumberOfDecimals,
                        };
                        r.Add(result);
                    }
                }
            }
            return r;
        }

        #endregion Result Calculation

        #region IDispose-Pattern

        /// <summary>
        /// Finalizes an instance of the <see cref="ApplicationBase" /> class.
        /// </summary>
        ~ApplicationBase()
        {
            MlgLogger.Instance.WriteLogEntryAssync("Application destructed, ready for GC", CategorySource.GeneralService, TraceEventType.Information, PriorityFilter.DataSource | PriorityFilter.Application);
        }

        #endregion IDispose-Pattern

        /// <summary>
        /// Trigger the method which starts a quick tap measurement.
        /// </summary>
        public void TriggerQuikTapStart()
        {
            OnTriggerQuikTapStart();
        }

        /// <summary>
        /// Called when a quick tap measurement shall be started.
        /// </summary>
        protected virtual void OnTriggerQuikTapStart()
        {
        }

        #endregion Methods
    }
}
