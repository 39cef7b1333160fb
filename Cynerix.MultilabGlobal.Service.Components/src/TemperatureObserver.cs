/*
 * Watches one channel and reports, once, the first sample whose value reaches a target
 * temperature. Initialize checks that the channel, target, evaluation type and unit are set, and
 * converts the target to Fahrenheit unless the mode is Celsius. DoInternalWork compares each
 * sample against that converted target and, on the first hit, builds an EvaluatedResult carrying
 * the sample index as its value and raises EvaluationFound. GenerateNoCalcEvaluation builds an
 * error-state result with the same metadata. Both results take their display position from
 * DisplayPositions.
 */
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class TemperatureObserver : ComponentBase
    {
        #region Delegates
        public delegate void EvaluationFoundEventHandler(TemperatureObserver sender, EvaluatedResult evaluatedResult);
        #endregion Delegates

        #region Event
        public event EvaluationFoundEventHandler EvaluationFound;
        #endregion Event

        #region Members

        /// <summary>
        /// Set on the first detection and never cleared here, so every later sample is ignored.
        /// </summary>
        private bool _detected;
        /// <summary>
        /// Assigned only in Initialize; until then it holds 0.
        /// </summary>
        private double _targetTemperature;
        #endregion Members

        #region Properties
        public int ChannelNumber { get; set; } = -1;

        public double TargetTemperatureCelcius { get; set; } = double.NaN;

        public EvaluationTypeEntity EvaluationType { get; set; }

        public Unit Unit { get; set; }

        public List<int> DisplayPositions { get; set; }

        public General.Enums.TemperatureModeEnum TemperatureMode { get; set; }

        public bool EvaluationDetected { get { return _detected; } }

        #endregion Properties

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            if (ChannelNumber == -1)
                throw new NotProperlyInitializedException("TemperatureObserver is not properly initialized (ChannelNumber is not set.).");

            if (double.IsNaN(TargetTemperatureCelcius))
                throw new NotProperlyInitializedException("TemperatureObserver is not properly initialized (SampleInterval is not set.).");

            if (EvaluationType == null)
                throw new NotProperlyInitializedException("TemperatureObserver is not properly initialized (EvaluationType is not set.).");

            if (Unit == null)
                throw new NotProperlyInitializedException("TemperatureObserver is not properly initialized (Unit is not set.).");

            // The target is compared against raw sample values, so it is passed through
            // ConvertCelsiusToFahrenheit whenever the mode is not Celsius.
            _targetTemperature = TemperatureMode == General.Enums.TemperatureModeEnum.Celsius ? TargetTemperatureCelcius : TargetTemperatureCelcius.ConvertCelsiusToFahrenheit();
        }

        /// <summary>
        /// Does the actual work on the data.
        /// </summary>
        /// <param name="sample">The new sample.</param>
        protected override void DoInternalWork(General.Sample.Sample sample)
        {
            if (_detected)
                return;

            // The comparison is inclusive: a sample exactly at the target counts as a detection.
            if (sample.Values[ChannelNumber].Value >= _targetTemperature)
            {
                _detected = true;

                // The result's value and both indices are the detecting sample's SampleIndex, and
                // DrawOnGraph is false.
                var result = new EvaluatedResult()
                {
                    Name = EvaluationType.Name,
                    DisplayName = EvaluationType.Description,
                    Unit = Unit,
                    Timestamp = sample.Timestamp,
                    WindowHeight = 0,
                    WindowLength = 0,
                    Value = sample.SampleIndex,
                    ChannelNumber = ChannelNumber,
                    EndIndex = sample.SampleIndex,
                    BeginIndex = sample.SampleIndex,
                    Quality = General.Result.EvaluatedResultQuality.Undefined,
                    EvaluationType = EvaluationType,
                    NumberOfDecimals = 1,
                    DrawOnGraph = false
                };
                // DisplayPositions must be set by this point, because GetDisplayPosition reads it.
                result.DisplayPosition = this.GetDisplayPosition(result);

                // Raised at most once per instance because _detected stays set; with no
                // subscribers nothing is called.
                this.EvaluationFound?.Invoke(this, result);
            }
        }

        /// <summary>
        /// Returns the position of the result's evaluation type id within DisplayPositions, e.g. id
        /// 7 in [3, 7, 9] gives 1, and returns -1 when the id is absent.
        /// </summary>
        private int GetDisplayPosition(EvaluatedResult evaluatedResult)
        {
            return this.DisplayPositions.Contains(evaluatedResult.EvaluationType.EvaluationTypeId) ? this.DisplayPositions.IndexOf(evaluatedResult.EvaluationType.EvaluationTypeId) : -1;
        }

        public EvaluatedResult GenerateNoCalcEvaluation()
        {
            // Timestamp, window sizes and indices are -1 and the value is 0, with state Error,
            // which marks a result for which no detection took place.
            var evalResult = new EvaluatedResult
            {
                Name = EvaluationType.Name,
                Unit = Unit,
                Timestamp = -1,
                WindowHeight = -1,
                WindowLength = -1,
                Value = 0,
                ChannelNumber = ChannelNumber,
                EndIndex = -1,
                BeginIndex = -1,
                Quality = General.Result.EvaluatedResultQuality.Undefined,
                EvaluationType = EvaluationType,
                State = ResultState.Error,
                NumberOfDecimals = 1,
                DisplayName = EvaluationType.Description,
                DrawOnGraph = false
            };
            evalResult.DisplayPosition = this.GetDisplayPosition(evalResult);

            return evalResult;
        }

    }


}
