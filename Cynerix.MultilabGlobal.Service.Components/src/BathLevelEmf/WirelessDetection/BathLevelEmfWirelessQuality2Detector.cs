/*
 * Detects a bath-level event from EMF alone, using raw values with no averaging. Each AddSample
 * call wraps the sample in a DataPoint, and CalculateSlopes compares its EMF with the point
 * EmfPreviousSampleOffset positions back. The first slope above EmfRiseThreshold that also passes
 * the optional minimum-EMF check is reported. After that the instance stays latched and ignores
 * further samples.
 */
using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.Components.BathLevelEmf.WirelessDetection
{
    public class BathLevelEmfWirelessQuality2Detector : IBathLevelEmfWirelessDetector
    {
        /// <summary>
        /// One point per accepted call, in arrival order; slopes look back into it by position.
        /// </summary>
        private readonly List<DataPoint> _buffer;

        private Sample _previousSample;

        private bool _detected;

        public int EmfChannelNumber { get; set; } = -1;
        public double EmfRiseThreshold { get; set; } = double.NaN;

        public int EmfPreviousSampleOffset { get; set; } = -1;

        public BathLevelEmfWirelessQuality2Detector()
        {
            _buffer = new List<DataPoint>();
        }

        #region IBathLevelEmfWirelessDetector implementation

        public double MinimumEmfThreshold { get; set; }
        public bool MinimumEmfThresholdEnabled { get; set; }

        public bool AddSample(Sample sample, out BathLevelEmfDetected bathLevelEmfDetected)
        {
            bathLevelEmfDetected = null;

            if (_detected)
            {
                return false;
            }

            // Create DataPointSampleData object from current sample data.
            var newDataPointSampleData = new DataPointSampleData
            {
                Timestamp = sample.Timestamp,
                SampleIndex = sample.SampleIndex,
                Temperature = double.NaN,
                Emf = sample.Values[EmfChannelNumber].Value,
            };

            // Create DataPointSampleData object from previous sample data.
            DataPointSampleData previousSampleData = null;
            if (_previousSample != null)
            {
                previousSampleData = new DataPointSampleData
                {
                    Timestamp = _previousSample.Timestamp,
                    SampleIndex = _previousSample.SampleIndex,
                    Temperature = double.NaN,
                    Emf = _previousSample.Values[EmfChannelNumber].Value,
                };
            }

            // Create new DataPoint object from new DataPointSampleData object.
            var newDataPoint = new DataPoint(newDataPointSampleData, previousSampleData, EmfRiseThreshold);

            // Add new DataPoint object to temporary data point buffer.
            _buffer.Add(newDataPoint);

            // Calculate slope of the EMF value compared to the offset sample.
            CalculateSlopes(newDataPoint);

            // Uses the same raw EMF; it is not stored on the point because only the newest point
            // is ever tested.
            bool emfMinimumThresholdTriggered = true;
            if (MinimumEmfThresholdEnabled)
            {
                emfMinimumThresholdTriggered = sample.Values[EmfChannelNumber].Value > MinimumEmfThreshold;
            }

            // If rise in EMF values is detected then report the detection.
            if (emfMinimumThresholdTriggered && newDataPoint.EmfAboveThreshold)
            {
                // Pairs the current sample with the one just before it, not with the sample the
                // slope was measured against, while the EMF change spans the full offset.
                bathLevelEmfDetected = new BathLevelEmfDetected(newDataPointSampleData, previousSampleData, newDataPoint.EmfDelta);

                _detected = true;

                return true;
            }

            _previousSample = sample;

            return false;
        }

        private void CalculateSlopes(DataPoint newDataPoint)
        {
            // IndexOf finds the point just appended, so this is the last index minus the offset.
            // With offset 2 and four points, index 3 is compared with index 1: EMF 1.0 and 1.4 at
            // sample indices 7 and 9 give slope 0.2 and delta 0.4. With too few points the slope
            // stays NaN and nothing triggers.
            int emfIndex = _buffer.IndexOf(newDataPoint) - EmfPreviousSampleOffset;
            if (emfIndex >= 0)
            {
                double currentEmf = newDataPoint.Sample.Emf;
                double previousEmf = _buffer[emfIndex].Sample.Emf;
                double emfSum = currentEmf - previousEmf;

                double indexOffset = newDataPoint.Sample.SampleIndex - _buffer[emfIndex].Sample.SampleIndex;

                newDataPoint.EmfSlope = emfSum / indexOffset;
                newDataPoint.EmfDelta = Math.Abs(currentEmf - previousEmf);
            }
        }

        #endregion
    }
}
