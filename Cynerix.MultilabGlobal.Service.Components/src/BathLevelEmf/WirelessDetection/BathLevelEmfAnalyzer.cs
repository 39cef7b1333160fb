/*
 * Feeds each incoming sample, or its sub-samples, to the detector. On the first detection it
 * builds three results (a real-time placeholder, a post-calc point at the triggering sample and an
 * emf jump carrying the delta), stores them in Evaluations and raises EvaluationFound with the
 * trigger timestamp. When no jump was found, CreateNoEvalResults builds three NoCalculation
 * results and raises the same event with a null timestamp. The Detected flag is the state the two
 * paths share: once set, it stops further sample processing and suppresses the fallback. Each
 * result's display position comes from the order of the configured type ids.
 */
using System;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.Components.BathLevelEmf.WirelessDetection
{
    /// <summary>
    /// Detects a valid signal detection and calculates the delta of emf before and after the current measurment.
    /// </summary>
    public class BathLevelEmfAnalyzer : ComponentBase
    {
        #region public Properties

        /// <summary>
        /// AddSample returns true when a jump is found and hands out the detection data; only the
        /// first true result is used.
        /// </summary>
        public IBathLevelEmfWirelessDetector Detector { get; set; }

        public EvaluationTypeEntity EvaluationTypeRealTime { get; set; }

        public EvaluationTypeEntity EvaluationTypePostCalc { get; set; }

        public EvaluationTypeEntity EvaluationTypeEmfJump { get; set; }

        /// <summary>
        /// -1 marks an unset value, which Initialize rejects; any other value, including another
        /// negative one, is accepted.
        /// </summary>
        public int PostCalcNumberOfDecimals { get; set; } = -1;

        public int EmfJumpNumberOfDecimals { get; set; } = -1;

        public Unit Unit { get; set; }

        public Unit UnitChannel2 { get; set; }

        /// <summary>
        /// Copied into the ChannelNumber of all three results, whichever path builds them.
        /// </summary>
        public int EmfChannelNumber { get; set; } = -1;
        
        /// <summary>
        /// Evaluation type ids whose order defines display positions; Initialize rejects null
        /// because GetDisplayPosition reads this array without a check.
        /// </summary>
        public int[] DisplayPositions { get; set; }

        /// <summary>
        /// Only DoInternalWork sets this, and only to true; nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool Detected { get; private set; }

        /// <summary>
        /// Replaced as a whole by a three-element array in the order real-time, post-calc, emf
        /// jump; the same array instance is passed to EvaluationFound.
        /// </summary>
        public EvaluatedResult[] Evaluations { get; set; }

        /// <summary>
        /// Copied unchanged into every result this class builds.
        /// </summary>
        public EvaluatedResultQuality Quality { get; set; }

        #endregion

        #region Events

        public event EvaluationIsFoundEventHandler EvaluationFound;
        /// <summary>
        /// The timestamp is the post-calc trigger time after a detection and null when no
        /// evaluation took place.
        /// </summary>
        public delegate void EvaluationIsFoundEventHandler(object sender, long? timestamp, EvaluatedResult[] results);
        
        #endregion

        #region Overrides

        /// <summary>
        /// Only the listed properties are checked. EmfChannelNumber and Quality may still hold
        /// their defaults.
        /// </summary>
        protected override void Initialize()
        {
            // Checks run in this order and the first missing value throws, with the property name
            // as the message.
            if (EvaluationTypeRealTime == null)
            {
                throw new ArgumentException("EvaluationTypeRealTime");
            }

            if (EvaluationTypePostCalc == null)
            {
                throw new ArgumentException("EvaluationTypePostCalc");
            }

            if (EvaluationTypeEmfJump == null)
            {
                throw new ArgumentException("EvaluationTypeEmfJump");
            }

            if (Unit == null)
            {
                throw new ArgumentException("Unit");
            }

            if (UnitChannel2 == null)
            {
                throw new ArgumentException("UnitChannel2");
            }
            
            if (PostCalcNumberOfDecimals == -1)
            {
                throw new ArgumentException("PostCalcNumberOfDecimals");
            }

            if (EmfJumpNumberOfDecimals == -1)
            {
                throw new ArgumentException("EmfJumpNumberOfDecimals");
            }
            
            if (DisplayPositions == null)
            {
                throw new ArgumentException("DisplayPositions");
            }

            if (Detector == null)
            {
                throw new ArgumentException("Detector");
            }
        }

        protected override void DoInternalWork(Sample sample)
        {
            // Only one detection is reported per run. Later samples are ignored, and
            // CreateNoEvalResults does nothing after a detection.
            if (Detected)
            {
                return;
            }

            // Wrapping the single sample in an array lets one loop handle both the plain sample
            // and the sub-sample case.
            var samples = new []{sample};

            // A sample carrying sub-samples is examined through them instead of by itself; an
            // empty sub-sample list falls back to the sample.
            if (sample.Samples != null && sample.Samples.Any())
            {
                samples = sample.Samples;
            }

            foreach (var s in samples)
            {
                // The detected value is read only when AddSample returns true.
                if (Detector.AddSample(s, out var detected))
                {
                    Detected = true;
                    // Even on a detection the real-time result is a placeholder: value 0, indices
                    // -1 and state NoCalculation, using the post-calc decimal count.
                    var realtimeResult = new EvaluatedResult
                    {
                        Name = EvaluationTypeRealTime.Name,
                        Unit = Unit,
                        Timestamp = -1,
                        WindowHeight = -1,
                        WindowLength = -1,
                        Value = 0,
                        ChannelNumber = EmfChannelNumber,
                        EndIndex = -1,
                        BeginIndex = -1,
                        Quality = Quality,
                        EvaluationType = EvaluationTypeRealTime,
                        State = ResultState.NoCalculation,
                        NumberOfDecimals = PostCalcNumberOfDecimals,
                        DisplayName = EvaluationTypeRealTime.Description,
                        DisplayPosition = -1
                    };
                    // The display position depends on the evaluation type, so it is set after
                    // construction.
                    realtimeResult.DisplayPosition = GetDisplayPosition(realtimeResult);

                    // The post-calc and emf jump results share this timestamp; the real-time
                    // sample in the detection data is not used here.
                    var timestamp = detected.PostCalcSample.Timestamp;

                    // The value is the trigger index scaled by 1000 (index 2.5 gives 2500), and
                    // BeginIndex equals EndIndex, so the result marks a single point drawn on the
                    // graph.
                    var postCalcResult = new EvaluatedResult
                    {
                        Name = EvaluationTypePostCalc.Name,
                        DisplayName = EvaluationTypePostCalc.Description,
                        Unit = Unit,
                        Timestamp = timestamp,
                        WindowHeight = -1,
                        WindowLength = -1,
                        Value = detected.PostCalcSample.SampleIndex * 1000,
                        ChannelNumber = EmfChannelNumber,
                        EndIndex = detected.PostCalcSample.SampleIndex,
                        BeginIndex = detected.PostCalcSample.SampleIndex,
                        Quality = Quality,
                        EvaluationType = EvaluationTypePostCalc,
                        NumberOfDecimals = PostCalcNumberOfDecimals,
                        DrawOnGraph = true
                    };
                    postCalcResult.DisplayPosition = GetDisplayPosition(postCalcResult);

                    // The emf jump uses the second unit and its own decimal count; its value is
                    // the detector's delta, and it is not drawn on the graph.
                    var emfJumpResult = new EvaluatedResult
                    {
                        Name = EvaluationTypeEmfJump.Name,
                        DisplayName = EvaluationTypeEmfJump.Description,
                        Unit = UnitChannel2,
                        Timestamp = timestamp,
                        WindowHeight = -1,
                        WindowLength = -1,
                        Value = detected.EmfDelta,
                        ChannelNumber = EmfChannelNumber,
                        EndIndex = detected.PostCalcSample.SampleIndex,
                        BeginIndex = detected.PostCalcSample.SampleIndex,
                        Quality = Quality,
                        EvaluationType = EvaluationTypeEmfJump,
                        NumberOfDecimals = EmfJumpNumberOfDecimals,
                        DrawOnGraph = false
                    };
                    emfJumpResult.DisplayPosition = GetDisplayPosition(emfJumpResult);

                    // Join Evaluations
                    Evaluations = new[]
                    {
                        realtimeResult,
                        postCalcResult,
                        emfJumpResult
                    };

                    // Handlers run synchronously inside the loop, before the break; with no
                    // subscriber the results are still kept in Evaluations.
                    EvaluationFound?.Invoke(this, timestamp, Evaluations);
                    // Remaining sub-samples are skipped after the first detection.
                    break;
                }
            }
        }

        /// <summary>
        /// Builds placeholder results only while nothing has been detected. This method does not
        /// set Detected, so a detection arriving after a call still raises EvaluationFound with
        /// real results.
        /// </summary>
        public void CreateNoEvalResults()
        {
            if (Detected)
            {
                return;
            }

            // All three fallback results carry timestamp -1, value 0, indices -1 and state
            // NoCalculation.
            var realtimeResult = new EvaluatedResult
            {
                Name = EvaluationTypeRealTime.Name,
                Unit = Unit,
                Timestamp = -1,
                WindowHeight = -1,
                WindowLength = -1,
                Value = 0,
                ChannelNumber = EmfChannelNumber,
                EndIndex = -1,
                BeginIndex = -1,
                Quality = Quality,
                EvaluationType = EvaluationTypeRealTime,
                State = ResultState.NoCalculation,
                NumberOfDecimals = PostCalcNumberOfDecimals,
                DisplayName = EvaluationTypeRealTime.Description,
                DisplayPosition = -1
            };
            realtimeResult.DisplayPosition = GetDisplayPosition(realtimeResult);

            // Unlike its detection-path counterpart, this post-calc result has no timestamp or
            // index and its state is NoCalculation.
            var postCalcResult = new EvaluatedResult
            {
                Name = EvaluationTypePostCalc.Name,
                Unit = Unit,
                Timestamp = -1,
                WindowHeight = -1,
                WindowLength = -1,
                Value = 0,
                ChannelNumber = EmfChannelNumber,
                EndIndex = -1,
                BeginIndex = -1,
                Quality = Quality,
                EvaluationType = EvaluationTypePostCalc,
                State = ResultState.NoCalculation,
                NumberOfDecimals = PostCalcNumberOfDecimals,
                DisplayName = EvaluationTypePostCalc.Description,
                DisplayPosition = -1
            };
            postCalcResult.DisplayPosition = GetDisplayPosition(postCalcResult);

            // Keeps the second unit and the emf jump decimal count, matching the detection path,
            // so both paths report the jump the same way.
            var emfJumpResult = new EvaluatedResult
            {
                Name = EvaluationTypeEmfJump.Name,
                DisplayName = EvaluationTypeEmfJump.Description,
                Unit = UnitChannel2,
                Timestamp = -1,
                WindowHeight = -1,
                WindowLength = -1,
                Value = 0,
                ChannelNumber = EmfChannelNumber,
                EndIndex = -1,
                BeginIndex = -1,
                Quality = Quality,
                State = ResultState.NoCalculation,
                EvaluationType = EvaluationTypeEmfJump,
                NumberOfDecimals = EmfJumpNumberOfDecimals,
                DrawOnGraph = false
            };
            emfJumpResult.DisplayPosition = GetDisplayPosition(emfJumpResult);

            // Join Evaluations
            Evaluations = new[]
            {
                realtimeResult,
                postCalcResult,
                emfJumpResult
            };

            // A null timestamp marks results that were not evaluated, as opposed to a detected
            // jump.
            EvaluationFound?.Invoke(this, null, Evaluations);
        }

        /// <summary>
        /// Looks up the result's evaluation type id in DisplayPositions and returns its index.
        /// </summary>
        private int GetDisplayPosition(EvaluatedResult evaluationResult)
        {
            // The position is the type's index in DisplayPositions. For example, with positions
            // {7, 3}, type 3 gets position 1, and a type not in the list gets -1.
            if (DisplayPositions.Contains(evaluationResult.EvaluationType.EvaluationTypeId))
            {
                // With duplicate ids, IndexOf returns the first occurrence, so the list {3, 3}
                // gives type 3 position 0.
                return DisplayPositions.ToList().IndexOf(evaluationResult.EvaluationType.EvaluationTypeId);
            }

            // -1 means the type has no configured place in the display order.
            return -1;
        }

        #endregion
    }
}
