/*
 * Produces one lance-position result per activation, looked up through AdsManager for
 * EventTimeStamp using the configured buffer variable. DoInternalWork waits for either a change in
 * the lance position carried by samples or 15 waiting samples, whichever comes first, and then
 * queries. OnDeactivating queries with the last seen sample if neither happened. Every path builds
 * the result in CreateLancePositionResult, which stores it in Result and raises
 * LancePositionFound, and LancePositionDetected then stops further lookups. When the ConnectDAQ
 * setting is false, neither samples nor deactivation produce a result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class LanceInputDetector : ComponentBase
    {
        public delegate void LancePositionFoundEventHandler(EvaluatedResult result);

        /// <summary>
        /// Results carrying this value, -99998 or NaN are given State NoCalculation.
        /// </summary>
        private const double _lancePositionNotFound = -99999d;

        private EvaluationTypeEntity _evalType;
        private Unit _unit;
        /// <summary>
        /// DateTime.MinValue means there is no event time, which makes DoInternalWork publish a
        /// not-found result at once.
        /// </summary>
        private DateTime _eventTimeStamp = DateTime.MinValue;
        private LancePositionSampleValue _previousLancePosition;
        private int _delayCounter;
        private Sample _lastSample;
        private bool _connectedToDaq;

        public EvaluatedResult Result { get; private set; }

        public event LancePositionFoundEventHandler LancePositionFound;

        public string LanceInputBufferVariableName { get; set; }

        public DateTime EventTimeStamp
        {
            get { return _eventTimeStamp; }
            set { _eventTimeStamp = value; }
        }

        public EvaluationTypeEntity EvaluationType
        {
            get { return _evalType; }

            set { _evalType = value; }
        }

        public Unit Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public List<int> DisplayPositions { get; set; }

        public int NumberOfDecimals { get; set; }

        public int ChannelNumber { get; set; }

        public EvaluatedResultQuality Quality { get; set; }

        public bool LancePositionDetected { get; set; }

        /// <summary>
        /// Skips when the component is already Inactive, the DAQ connection is off, or a position
        /// was already published. If no sample has been seen yet there is no timestamp for the
        /// result, so nothing is published.
        /// </summary>
        protected override void OnDeactivating()
        {
            if (State == ComponentState.Inactive)
            {
                return;
            }

            if (!_connectedToDaq)
            {
                return;
            }

            if (LancePositionDetected)
            {
                return;
            }

            if (_lastSample != null)
            {
                MlgLogger.Instance.WriteLogEntryAssync("LanceInputDetector: Looking up LancePosition while deactivating the component", CategorySource.BusinessRule, TraceEventType.Information, PriorityFilter.Debug);
                var position = AdsManager.GetLancePosition(LanceInputBufferVariableName, EventTimeStamp);
                CreateLancePositionResult(_lastSample.Timestamp, position);
                LancePositionDetected = true;
            }
        }

        private void FireNotify(EvaluatedResult result)
        {
            LancePositionFound?.Invoke(result);
        }

        protected override void DoInternalWork(Sample sample)
        {
            if (!_connectedToDaq)
            {
                return;
            }

            if (LancePositionDetected)
            {
                return;
            }

            if (EventTimeStamp == DateTime.MinValue)
            {
                MlgLogger.Instance.WriteLogEntryAssync("LanceInputDetector: EventTimeStamp not set, creating 'not found' result", CategorySource.BusinessRule, TraceEventType.Information, PriorityFilter.Debug);
                CreateLancePositionResult(-1, _lancePositionNotFound);
                LancePositionDetected = true;
                return;
            }

            // SingleOrDefault throws if a sample carries more than one LancePositionSampleValue,
            // and yields null if it carries none.
            var lancePositionSampleValue = sample.Values.OfType<LancePositionSampleValue>().SingleOrDefault();

            // Check if at least 15 samples are before us (1.5 seconds)
            if (_delayCounter >= 15)
            {
                // For example, with no position change, calls 1 to 15 take the waiting branch and
                // raise _delayCounter to 15, so the 16th call performs this lookup.
                MlgLogger.Instance.WriteLogEntryAssync($"LanceInputDetector: Looking up LancePosition for {EvaluationType.Name} after delay of 1.5 seconds", CategorySource.BusinessRule, TraceEventType.Information, PriorityFilter.Debug);
                var position = AdsManager.GetLancePosition(LanceInputBufferVariableName, EventTimeStamp);
                CreateLancePositionResult(sample.Timestamp, position);
                LancePositionDetected = true;
            }
            else if (_previousLancePosition != null && lancePositionSampleValue != null &&
                     Math.Abs(_previousLancePosition.Value - lancePositionSampleValue.Value) > 0.00001)
            {
                // Fires only when both this sample and the previous one carry a lance value and
                // the two differ by more than 0.00001. Otherwise the sample waits.
                MlgLogger.Instance.WriteLogEntryAssync($"LanceInputDetector: Looking up LancePosition for {EvaluationType.Name} triggered by a change in LancePosition", CategorySource.BusinessRule, TraceEventType.Information, PriorityFilter.Debug);
                var position = AdsManager.GetLancePosition(LanceInputBufferVariableName, EventTimeStamp);
                CreateLancePositionResult(sample.Timestamp, position);
                LancePositionDetected = true;
            }
            else
            {
                // Overwritten on every waiting sample, even with null, so a change is only seen
                // between consecutive samples that both carry a value.
                _previousLancePosition = lancePositionSampleValue;
                _lastSample = sample;
                _delayCounter++;
            }
        }

        /// <summary>
        /// Value falls back to -1 for NaN. State is NoCalculation for NaN, _lancePositionNotFound
        /// or -99998, and Valid otherwise. Any exception while building the result or in a
        /// LancePositionFound handler is logged and not rethrown; in the handler case, Result has
        /// already been replaced.
        /// </summary>
        private void CreateLancePositionResult(long sampleTimestamp, double lancePosition)
        {
            try
            {
                var eval = new EvaluatedResult()
                           {
                               Name = _evalType.Name,
                               BeginIndex = int.MinValue,
                               ChannelNumber = ChannelNumber,
                               EndIndex = int.MinValue,
                               DisplayName = _evalType.Description,
                               Quality = Quality,
                               Timestamp = sampleTimestamp,
                               Value = double.IsNaN(lancePosition) ? -1 : lancePosition,
                               WindowHeight = 3,
                               WindowLength = 0.1,
                               EvaluationType = _evalType,
                               Unit = _unit,
                               NumberOfDecimals = NumberOfDecimals,
                               State = double.IsNaN(lancePosition) || lancePosition == _lancePositionNotFound || lancePosition == -99998d ? ResultState.NoCalculation : ResultState.Valid
                           };
                Result = eval;
                Result.DisplayPosition = GetDisplayPosition(Result);
                FireNotify(Result);
            }
            catch (System.Exception exception)
            {
                MlgLogger.Instance.WriteLogEntryAssync(
                    exception,
                    "Error while notifying LanceInputDetector for " + EvaluationType.Name,
                    CategorySource.Error,
                    TraceEventType.Error,
                    PriorityFilter.High);
            }
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the type id in DisplayPositions,
        /// or -1 if it is absent.
        /// </summary>
        private int GetDisplayPosition(EvaluatedResult evaluationresult)
        {
            int displayPosition;

            if (DisplayPositions.Contains(evaluationresult.EvaluationType.EvaluationTypeId))
            {
                displayPosition = DisplayPositions.IndexOf(evaluationresult.EvaluationType.EvaluationTypeId);
            }
            else
            {
                displayPosition = -1;
            }

            return displayPosition;
        }

        /// <summary>
        /// Requires a non-empty LanceInputBufferVariableName. EventTimeStamp is cleared here, so a
        /// value set before Initialize is lost, while LancePositionDetected and _lastSample keep
        /// their values. The ConnectDAQ setting read here gates DoInternalWork and OnDeactivating.
        /// </summary>
        protected override void Initialize()
        {
            if (String.IsNullOrEmpty(LanceInputBufferVariableName))
            {
                throw new NotProperlyInitializedException("LanceInputBufferVariableName not properly initialized.");
            }

            EventTimeStamp = DateTime.MinValue;
            _delayCounter = 0;
            _previousLancePosition = null;
            _connectedToDaq = Cynerix.iM2.General.Utils.ConfigurationFile.readBool("ConnectDAQ", true);
        }

        /// <summary>
        /// Publishes a not-found result with timestamp -1 unless a position was already detected.
        /// LancePositionDetected is left unchanged, so repeated calls publish again, and a later
        /// sample or deactivation can still publish a real position.
        /// </summary>
        public void GenerateNoCalcEvaluation()
        {
            if (LancePositionDetected)
            {
                return;
            }

            CreateLancePositionResult(-1, _lancePositionNotFound);
        }
    }
}
