/*
 * Finds one measurement point on a single signal channel and reports shape and noise violations
 * along the way. Each sample enters the slope observer, and the shape monitors, the noise monitor
 * and the status tracker receive it through chained TransmitSample events. A measuring sub-state
 * object is swapped for the one its transition method returns whenever the slope is detected, a
 * flag fires, enough samples are buffered or the analyzer deactivates. Initialize must run before
 * samples arrive: it initializes the components, subscribes their events and seeds placeholder
 * results that FireMeasuredPointFound removes as flags fire. MeasurementIsDone then either raises
 * the evaluation from the best sample or aborts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.Components;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.State;


namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Components
{
    /// <summary>
    /// Analyzer snippet to find all minimum of a signal considering some enviroment exceptions.
    /// </summary>
    public class SlacAnalyzer : SignalAnalyzerBase
    {
        #region Fields

        // Analyzer configuration fields.
        private Int32 _channelNumber;
        /// <summary>
        /// Configuration values are mirrored here only for the getters; each property setter also
        /// pushes the value into the components that use it.
        /// </summary>
        private Int32 _sampleRate;
        private Double _minimumShape;
        private Double _maximumShape;
        private Double _maximumNoise;
        private TimeSpan _waitTime;
        private TimeSpan _evalDelayTime;
        private Double _maximumSlope;
        private Boolean _freezeBestSlope;

        // Analyzer components.
        private ComponentBase _firstComponent;
        private ShapeMonitor _minShapeMonitor;
        private ShapeMonitor _maxShapeMonitor;
        private NoiseMonitor _noiseMonitor;
        private SlacSlopeObserver _slopeObserver;

        // Eval state machine
        private bool _evaluationFound;
        /// <summary>
        /// Current measuring sub-state. Every transition method returns the next state, so each
        /// caller must assign the result back to this field or the transition is lost.
        /// </summary>
        private MeasuringSubState _state;
        /// <summary>
        /// Makes sure MeasurementInterrupted runs only once per activation; OnActivated clears it.
        /// </summary>
        private bool _deactivating;
        /// <summary>
        /// Counts samples since the last activation; DoInternalWork compares it with the observer's
        /// WaitTimeSampleCount.
        /// </summary>
        private int _sampleCount;

        // Result objects for component triggered events/results.
        private EvaluatedResult _minShapeViolatedResult;
        /// <summary>
        /// Each of these three stays null until its first violation. After that it is non-null, so
        /// later violations only change the state and do not report again.
        /// </summary>
        private EvaluatedResult _maxShapeViolatedResult;
        private EvaluatedResult _maxNoiseViolatedResult;

        // Evaluation Types for component triggered events/results.
        private EvaluationTypeEntity _minShapeEvaluationType;
        private EvaluationTypeEntity _maxShapeEvaluationType;
        private EvaluationTypeEntity _maxNoiseEvaluationType;
        /// <summary>
        /// Set after the first raise of Aborted; nothing in this class clears it, so one analyzer
        /// instance raises Aborted at most once.
        /// </summary>
        private Boolean _abortedHasFired;
        private Flow _flow;
        /// <summary>
        /// Placeholder results for the three flag types that have not fired yet. Initialize adds
        /// them with State NoCalculation, and FireMeasuredPointFound removes the entry whose type
        /// matches a fired result.
        /// </summary>
        private List<EvaluatedResult> _nonFiredResults;


        public event Action<EvaluatedResult> MeasuredPointFound;
        protected virtual void FireMeasuredPointFound(EvaluatedResult sample)
        {
            // Matches by EvaluationTypeId and removes only the first match. If none is found (not
            // seeded, or already removed), nothing is removed and the sample is still raised.
            var result = this._nonFiredResults.Where(r => r.EvaluationType.EvaluationTypeId == sample.EvaluationType.EvaluationTypeId).FirstOrDefault();
            if (result != null)
                this._nonFiredResults.Remove(result);

            // The display position is set before raising, so subscribers get it filled in.
            sample.DisplayPosition = this.GetDisplayPosition(sample);
            // With no subscribers nothing is raised, but the placeholder has already been removed
            // above.
            if (MeasuredPointFound != null)
                MeasuredPointFound(sample);
        }



        /// <summary>
        /// Builds the analyzer's components over the given analysis flow. Every sample passes the
        /// slope observer, the shape and noise monitors and then the status tracker; the sub-states
        /// switch the observer and monitors on, starting with the slope observer.
        /// </summary>
        public SlacAnalyzer(Flow flow)
        {
            _flow = flow;
            _slopeObserver = new SlacSlopeObserver(flow);
            _minShapeMonitor = new ShapeMonitor();
            _maxShapeMonitor = new ShapeMonitor();
            _noiseMonitor = new NoiseMonitor();
            _nonFiredResults = new List<EvaluatedResult>();
            AnalysisStatusTracker = new StatusTracker(this);
            AnalysisStatusTracker.InitializeComponent();
            AnalysisStatusTracker.Activate();

            // Only this component is called directly from DoInternalWork. The others receive
            // samples through the TransmitSample subscriptions below, whose order defines the
            // pipeline.
            _firstComponent = _slopeObserver;
            _slopeObserver.TransmitSample += _minShapeMonitor.SampleArrived;
            _minShapeMonitor.TransmitSample += _maxShapeMonitor.SampleArrived;
            _maxShapeMonitor.TransmitSample += _noiseMonitor.SampleArrived;
            _noiseMonitor.TransmitSample += AnalysisStatusTracker.SampleArrived;

            // The sub-state receives this analyzer so it can act on it when transitions occur.
            _state = new MeasuringSlopeState(this);
        }

        internal StatusTracker AnalysisStatusTracker { get; private set; }

        public Flow Flow
        {
            get
            {
                return _flow;
            }
        }



        #endregion Fields

        #region Properties

        public Int32 ChannelNumber
        {
            get
            {
                return _channelNumber;
            }
            set
            {
                // The chained assignment runs right to left, so setting 2 gives the observer, the
                // noise monitor, both shape monitors and the field the value 2. The same number
                // also indexes sample Values when results are built.
                _channelNumber = _minShapeMonitor.ChannelNumber = _maxShapeMonitor.ChannelNumber = _noiseMonitor.ChannelNumber = _slopeObserver.ChannelNumber = value;
            }
        }

        public Int32 SampleRate
        {
            get
            {
                return _sampleRate;
            }
            set
            {
                // The sample rate goes to both shape monitors and the slope observer; the noise
                // monitor does not receive it here.
                _sampleRate = _minShapeMonitor.SampleRate = _maxShapeMonitor.SampleRate = _slopeObserver.SampleRate = value;
            }
        }

        public Double MinimumShape
        {
            get
            {
                return _minimumShape;
            }
            set
            {
                // Reaches only the min shape monitor, which Initialize pairs with the SmallerThan
                // strategy.
                _minimumShape = _minShapeMonitor.ShapeThreshold = value;
            }
        }

        public Double MaximumShape
        {
            get
            {
                return _maximumShape;
            }
            set
            {
                // Reaches only the max shape monitor, which Initialize pairs with the BiggerThan
                // strategy.
                _maximumShape = _maxShapeMonitor.ShapeThreshold = value;
            }
        }

        public Double MaximumNoise
        {
            get
            {
                return _maximumNoise;
            }
            set
            {
                _maximumNoise = _noiseMonitor.MaximumNoise = value;
            }
        }

        public TimeSpan WaitTime
        {
            get
            {
                return _waitTime;
            }
            set
            {
                _waitTime = _slopeObserver.WaitTime = value;
            }
        }

        public TimeSpan EvalDelayTime
        {
            get
            {
                return _evalDelayTime;
            }
            set
            {
                _evalDelayTime = _slopeObserver.EvalDelayTime = value;
            }
        }

        public Double MaximumSlope
        {
            get
            {
                return _maximumSlope;
            }
            set
            {
                // MeasurementIsDone compares the observer's smallest slope against the observer's
                // MaximumSlope, which is this value when it is set through this property.
                _maximumSlope = _slopeObserver.MaximumSlope = value;
            }
        }

        /// <summary>
        /// The three evaluation types must be set before Initialize, which reads their Name and
        /// Description to build placeholders; a null type there throws NullReferenceException.
        /// </summary>
        public EvaluationTypeEntity MinShapeEvaluationType
        {
            get
            {
                return _minShapeEvaluationType;
            }
            set
            {
                _minShapeEvaluationType = value;
            }
        }

        public EvaluationTypeEntity MaxShapeEvaluationType
        {
            get
            {
                return _maxShapeEvaluationType;
            }
            set
            {
                _maxShapeEvaluationType = value;
            }
        }

        public EvaluationTypeEntity MaxNoiseEvaluationType
        {
            get
            {
                return _maxNoiseEvaluationType;
            }
            set
            {
                _maxNoiseEvaluationType = value;
            }
        }

        public SlacSlopeObserver SlopeObserver
        {
            get
            {
                return _slopeObserver;
            }
        }

        public ShapeMonitor MinShapeMonitor
        {
            get
            {
                return _minShapeMonitor;
            }
        }

        public ShapeMonitor MaxShapeMonitor
        {
            get
            {
                return _maxShapeMonitor;
            }
        }

        public NoiseMonitor NoiseMonitor
        {
            get
            {
                return _noiseMonitor;
            }
        }

        #endregion Properties

        #region Events

        public event Action Aborted;

        #endregion Events

        private void FireAborted()
        {
            // The flag is set even when there are no subscribers, so a later Abort stays silent.
            if (!_abortedHasFired)
            {
                MlgLogger.Instance.WriteLogEntryAssync("FireAborted called", CategorySource.Service, TraceEventType.Information, PriorityFilter.SlacRelated);
                if (Aborted != null)
                    Aborted();
                _abortedHasFired = true;
            }
        }
        /// <summary>
        /// Builds a single-point result: BeginIndex and EndIndex are both the best sample's index.
        /// The value is taken from the configured channel, and the analyzer's own evaluation type
        /// and quality are used rather than Undefined.
        /// </summary>
        private EvaluatedResult CreateEvaluatedResult(Sample bestFound)
        {
            // Best sample with minimal slope means the best measurement point is found
            // The signal value will be stored in the result.

            var evaluatedResult = new EvaluatedResult
            {
                Name = this.EvaluationType.Name,
                DisplayName = this.EvaluationType.Description,
                Unit = this.Unit,
                Timestamp = bestFound.Timestamp,
                WindowHeight = 10,
                WindowLength = 0.1,
                Value = bestFound.Values[this.ChannelNumber].Value,
                ChannelNumber = this.ChannelNumber,
                EndIndex = bestFound.SampleIndex,
                BeginIndex = bestFound.SampleIndex,
                Quality = this.EvaluationQuality,
                EvaluationType = this.EvaluationType,
                NumberOfDecimals = this.NumberOfDecimals
            };
            return evaluatedResult;

        }

        /// <summary>
        /// This method checks if the measurement is evaluable. In this case the best sample is found and the measurement is done.
        /// Or the measurement gone wrong, for example because of a noise flag or because of a too high slope.
        /// </summary>
        public bool MeasurementIsDone()
        {
            // Once an evaluation has been raised, later calls return true without building or
            // raising another result.
            if (!_evaluationFound)
            {
                // Best sample found means the measurement is done.
                var bestFound = this.SlopeObserver.BestSample;

                // The comparison is strict. For example, with SmallestSlope 0.4 and MaximumSlope
                // 0.5 the result is raised; with 0.5 and 0.5, or with no best sample, the analyzer
                // aborts and the method returns false.
                if (bestFound != null && this.SlopeObserver.SmallestSlope < this.SlopeObserver.MaximumSlope)
                {
                    // signal that the measurement point is found
                    _evaluationFound = true;

                    // fire this result
                    var evaluatedResult = this.CreateEvaluatedResult(bestFound);
                    // _evaluationFound is already true here, so a handler that calls
                    // MeasurementIsDone again gets true without a second result.
                    this.FireEvaluationFound(evaluatedResult);
                }
                else
                {
                    // Measurement is closed successful and an evaluation couldn't found
                    // Fire an Aborted level sensor event 
                    // This event closes the measurement and deletes the MeasuringRecord.
                    Abort();
                }

            }
            return _evaluationFound;
        }

        /// <summary>
        /// Abort the level sensore detection process.
        /// </summary>
        public void Abort()
        {
            FireAborted();
        }

        #region ActivatableAnalyzerBase overrides

        protected override void OnActivated()
        {
            // Reset on each activation so a new measurement can produce a new evaluation; the
            // violation results and _abortedHasFired are not reset here.
            _evaluationFound = false;
            _deactivating = false;
            _sampleCount = 0;

        }

        protected override void OnDeactivating()
        {
            if (!_deactivating)
            {
                _deactivating = true;
                // Deactivation is reported to the sub-state once, and its successor replaces the
                // current state.
                _state = _state.MeasurementInterrupted();
            }
        }

        #endregion

        #region SignalAnalyzerBase overrides

        protected override void DoInternalWork(Sample sample)
        {
            if (sample == null)
            {
                // A null sample throws before it is counted or passed on.
                throw new ArgumentNullException("sample must be set");
            }

            // Counting comes before processing, so the first sample is number 1 when compared
            // below.
            _sampleCount++;

            // Each first component also referenced in the pipeline must call the 'SampleArrived' method to start the sample processing.
            _firstComponent.SampleArrived(sample);

            // Filling the sample buffer for looking back until best level is found
            if (SlopeObserver.WaitTimeSampleCount == _sampleCount)
            {
                // Equality rather than greater-or-equal makes this transition happen exactly once,
                // after the sample has passed the whole pipeline. For example, with
                // WaitTimeSampleCount 50 it happens on the 50th sample; a count of 0 or less is
                // never matched.
                _state = _state.SufficientSamplesBuffered();
            }


        }

        /// <summary>
        /// Returns the live list, so callers see removals made by FireMeasuredPointFound.
        /// </summary>
        public List<EvaluatedResult> NonFiredResults
        {
            get
            {
                return this._nonFiredResults;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            try
            {
                // Strategies are assigned before InitializeComponent so each monitor initializes
                // with its direction already set.
                _minShapeMonitor.Strategy = ShapeMonitor.ShapeStrategy.SmallerThan;
                _maxShapeMonitor.Strategy = ShapeMonitor.ShapeStrategy.BiggerThan;
                _minShapeMonitor.InitializeComponent();
                _maxShapeMonitor.InitializeComponent();
                _noiseMonitor.InitializeComponent();
                _slopeObserver.InitializeComponent();
            }
            catch (NotProperlyInitializedException notInitException)
            {
                MlgLogger.Instance.WriteLogEntryAssync(notInitException, " Initialize() ", TraceEventType.Error, PriorityFilter.SlacSevereExceptionFailure);
                // The rethrown exception carries the component's message text; the original
                // exception object is only logged.
                throw new NotProperlyInitializedException(String.Format("SlacAnalyzer is not properly initialized: inner component failure -> {0}", notInitException.Message));
            }
            catch (Exception e)
            {
                MlgLogger.Instance.WriteLogEntryAssync(e, " Initialize() ", TraceEventType.Error, PriorityFilter.SlacSevereExceptionFailure);
                // Any other failure is logged and rethrown with its original stack trace.
                throw;
            }



            // Subscribe BestSampleFound event
            _slopeObserver.BestSampleFound += (sender, e) =>
            {
                // Each best-sample notification from the observer advances the sub-state.
                _state = _state.SlopeDetected();
            };

            #region Subscribe some component triggered events

            _minShapeMonitor.ShapeViolated += (sender, e) =>
            {
                // Update statistics counter only once.
                if (_minShapeViolatedResult == null)
                {
                    // The tracker receives the analyzer's CurrentSample, while the result below is
                    // built from the monitor's CurrentSample.
                    AnalysisStatusTracker.TrackMinShapeFlag(CurrentSample);
                    _minShapeViolatedResult = new EvaluatedResult
                    {
                        Name = MinShapeEvaluationType.Name,
                        DisplayName = MinShapeEvaluationType.Description,
                        Unit = base.Unit,
                        Timestamp = _minShapeMonitor.CurrentSample.Timestamp,
                        WindowHeight = 10,
                        WindowLength = 0.1,
                        Value = _minShapeMonitor.CurrentSample.Values[this.ChannelNumber].Value,
                        ChannelNumber = this.ChannelNumber,
                        EndIndex = _minShapeMonitor.CurrentSample.SampleIndex,
                        BeginIndex = _minShapeMonitor.CurrentSample.SampleIndex,
                        Quality = EvaluatedResultQuality.Undefined,
                        EvaluationType = MinShapeEvaluationType,
                        NumberOfDecimals = this.NumberOfDecimals
                    };
                    FireMeasuredPointFound(_minShapeViolatedResult);
                }
                // The state transition runs on every violation, not only the first.
                _state = _state.MinShapeViolated();
            };

            _maxShapeMonitor.ShapeViolated += (sender, e) =>
            {
                // Update statistics counter only once.
                if (_maxShapeViolatedResult == null)
                {
                    AnalysisStatusTracker.TrackMaxShapeFlag(CurrentSample);
                    _maxShapeViolatedResult = new EvaluatedResult
                    {
                        Name = MaxShapeEvaluationType.Name,
                        DisplayName = MaxShapeEvaluationType.Description,
                        Unit = base.Unit,
                        Timestamp = _maxShapeMonitor.CurrentSample.Timestamp,
                        WindowHeight = 10,
                        WindowLength = 0.1,
                        Value = _maxShapeMonitor.CurrentSample.Values[this.ChannelNumber].Value,
                        ChannelNumber = this.ChannelNumber,
                        EndIndex = _maxShapeMonitor.CurrentSample.SampleIndex,
                        BeginIndex = _maxShapeMonitor.CurrentSample.SampleIndex,
                        Quality = EvaluatedResultQuality.Undefined,
                        EvaluationType = MaxShapeEvaluationType,
                        NumberOfDecimals = this.NumberOfDecimals
                    };
                    FireMeasuredPointFound(_maxShapeViolatedResult);
                }
                // As with min shape, every max shape violation advances the state, even after the
                // single report.
                _state = _state.MaxShapeViolated();

            };

            _noiseMonitor.MaxNoiseExceeded += (sender, e) =>
            {
                // Update statistics counter only once.
                if (_maxNoiseViolatedResult == null)
                {
                    AnalysisStatusTracker.TrackNoiseFlag(CurrentSample);
                    _maxNoiseViolatedResult = new EvaluatedResult
                    {
                        Name = MaxNoiseEvaluationType.Name,
                        DisplayName = MaxNoiseEvaluationType.Description,
                        Unit = base.Unit,
                        Timestamp = _noiseMonitor.CurrentSample.Timestamp,
                        WindowHeight = 10,
                        WindowLength = 0.1,
                        Value = _noiseMonitor.CurrentSample.Values[this.ChannelNumber].Value,
                        ChannelNumber = this.ChannelNumber,
                        EndIndex = _noiseMonitor.CurrentSample.SampleIndex,
                        BeginIndex = _noiseMonitor.CurrentSample.SampleIndex,
                        Quality = EvaluatedResultQuality.Undefined,
                        EvaluationType = MaxNoiseEvaluationType,
                        NumberOfDecimals = this.NumberOfDecimals
                    };
                    FireMeasuredPointFound(_maxNoiseViolatedResult);
                }
                // Every noise excess moves the state on; the result and the statistic are produced
                // only once.
                _state = _state.MaxNoiseExceeded();
            };
            #endregion Subscribe some component triggered events


                        // Placeholders use -1 for timestamp, window and indices and 0.0 for the
                        // value, with State NoCalculation, to mark that no flag data exist. They
                        // are added in the order max shape, min shape, noise.
                        _nonFiredResults.Add(new EvaluatedResult
            {
                Name = this.MaxShapeEvaluationType.Name,
                Unit = base.Unit,
                Timestamp = -1,
                WindowHeight = -1,
                WindowLength = -1,
                Value = 0.0,
                ChannelNumber = this.ChannelNumber,
                EndIndex = -1,
                BeginIndex = -1,
                Quality = EvaluatedResultQuality.Undefined,
                EvaluationType = this.MaxShapeEvaluationType,
                NumberOfDecimals = this.NumberOfDecimals,
                DisplayName = this.MaxShapeEvaluationType.Description,
                State = ResultState.NoCalculation
            });
            // Last() is the entry just added, so each placeholder gets its display position right
            // after it is created.
            _nonFiredResults.Last().DisplayPosition = this.GetDisplayPosition(_nonFiredResults.Last());
            _nonFiredResults.Add(new EvaluatedResult
            {
                Name = this.MinShapeEvaluationType.Name,
                Unit = base.Unit,
                Timestamp = -1,
                WindowHeight = -1,
                WindowLength = -1,
                Value = 0.0,
                ChannelNumber = this.ChannelNumber,
                EndIndex = -1,
                BeginIndex = -1,
                Quality = EvaluatedResultQuality.Undefined,
                EvaluationType = this.MinShapeEvaluationType,
                NumberOfDecimals = this.NumberOfDecimals,
                State = ResultState.NoCalculation,
                DisplayName = this.MinShapeEvaluationType.Description
            });
            _nonFiredResults.Last().DisplayPosition = this.GetDisplayPosition(_nonFiredResults.Last());

            _nonFiredResults.Add(new EvaluatedResult
            {
                Name = this.MaxNoiseEvaluationType.Name,
                Unit = base.Unit,
                Timestamp = -1,
                WindowHeight = -1,
                WindowLength = -1,
                Value = 0.0,
                ChannelNumber = this.ChannelNumber,
                EndIndex = -1,
                BeginIndex = -1,
                Quality = EvaluatedResultQuality.Undefined,
                EvaluationType = this.MaxNoiseEvaluationType,
                NumberOfDecimals = this.NumberOfDecimals,
                State = ResultState.NoCalculation,
                DisplayName = this.MaxNoiseEvaluationType.Description
            });
            // After this, the list holds one placeholder per flag type, ready to be removed when
            // that flag fires.
            _nonFiredResults.Last().DisplayPosition = this.GetDisplayPosition(_nonFiredResults.Last());
			
        }

        #endregion SignalAnalyzerBase overrides

    }
}
