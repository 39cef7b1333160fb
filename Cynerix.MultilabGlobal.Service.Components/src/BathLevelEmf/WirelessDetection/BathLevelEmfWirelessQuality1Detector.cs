/*
 * Decides, sample by sample, whether a bath-level event has happened by looking for a rise in both
 * temperature and EMF within a limited span of samples. Each AddSample call averages the latest
 * raw samples per channel and wraps the averages in a DataPoint. CalculateSlopes then compares
 * that point with the one TmpPreviousSampleOffset or EmfPreviousSampleOffset positions earlier. A
 * detection is reported when the newest point shows one kind of rise and a point among the last
 * MaxSamplesBetweenTriggerPoints + 1 shows the other. After the first detection the instance stays
 * latched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Extensions;
using Cynerix.MultilabGlobal.Service.General.Sample;
using static MoreLinq.Extensions.TakeLastExtension;

namespace Cynerix.MultilabGlobal.Service.Components.BathLevelEmf.WirelessDetection
{
    public class BathLevelEmfWirelessQuality1Detector : IBathLevelEmfWirelessDetector
    {
        /// <summary>
        /// Raw samples kept for the moving averages; each accepted call adds one entry here and one
        /// to _buffer, so the same index refers to the same sample in both.
        /// </summary>
        private readonly List<Sample> _sampleBuffer;
        private readonly List<DataPoint> _buffer;

        /// <summary>
        /// Sample from the last call that ended without a detection; its unaveraged channel values
        /// become the PreviousSample of the next point.
        /// </summary>
        private Sample _previousSample;

        /// <summary>
        /// Once set, AddSample returns false at once and buffers nothing more.
        /// </summary>
        private bool _detected;

        public int TmpChannelNumber { get; set; } = -1;
        public int EmfChannelNumber { get; set; } = -1;

        public int TmpFilterLength { get; set; } = -1;
        public int EmfFilterLength { get; set; } = -1;

        public int TmpPreviousSampleOffset { get; set; } = -1;
        public double TmpRiseThreshold { get; set; } = double.NaN;

        public double EmfRiseThreshold { get; set; } = double.NaN;

        public int EmfPreviousSampleOffset { get; set; } = -1;

        public int MaxSamplesBetweenTriggerPoints { get; set; } = -1;

        public BathLevelEmfWirelessQuality1Detector()
        {
            _sampleBuffer = new List<Sample>();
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

            // Add current sample to temporary sample buffer.
            _sampleBuffer.Add(sample);

            // Calculate filtered temperature value from buffered sample data.
            double filteredTmpValue = double.NaN;
            // Until a full window exists the average stays NaN, and NaN carries through the slope
            // subtraction, so no early trigger can fire; with TmpFilterLength 4, the first three
            // calls give NaN.
            if (_sampleBuffer.Count >= TmpFilterLength)
            {
                filteredTmpValue = _sampleBuffer.TakeLast(TmpFilterLength).Select(s => s.Values[TmpChannelNumber].Value).Average();
            }

            // Calculate filtered EMF value from buffered sample data.
            double filteredEmfValue = double.NaN;
            if (_sampleBuffer.Count >= EmfFilterLength)
            {
                filteredEmfValue = _sampleBuffer.TakeLast(EmfFilterLength).Select(s => s.Values[EmfChannelNumber].Value).Average();
            }

            // Create DataPointSampleData object from current sample data.
            var newDataPointSampleData = new DataPointSampleData
            {
                Timestamp = sample.Timestamp,
                SampleIndex = sample.SampleIndex,
                Temperature = filteredTmpValue,
                Emf = filteredEmfValue,
            };

            // Create DataPointSampleData object from previous sample data.
            DataPointSampleData previousSampleData = null;
            if (_previousSample != null)
            {
                // Holds raw channel values, unlike the new point, which holds averages.
                previousSampleData = new DataPointSampleData
                {
                    Timestamp = _previousSample.Timestamp,
                    SampleIndex = _previousSample.SampleIndex,
                    Temperature = _previousSample.Values[TmpChannelNumber].Value,
                    Emf = _previousSample.Values[EmfChannelNumber].Value,
                };
            }

            // Create new DataPoint object from new DataPointSampleData object.
            var newDataPoint = new DataPoint(newDataPointSampleData, previousSampleData, TmpRiseThreshold, EmfRiseThreshold);

            // Add new DataPoint object to temporary data point buffer.
            _buffer.Add(newDataPoint);

            // Tested on this sample's raw EMF and stored on the point, so that later
            // temperature-led searches skip points whose EMF rise came while EMF was too low.
            bool emfMinimumThresholdTriggered = true;
            if (MinimumEmfThresholdEnabled)
            {
                emfMinimumThresholdTriggered = sample.Values[EmfChannelNumber].Value > MinimumEmfThreshold;
            }
            newDataPoint.EmfAboveMinimum = emfMinimumThresholdTriggered;

            // Calculate slope of the buffered temperature value and EMF value compared to the offset sample.
            CalculateSlopes(newDataPoint);

            // If rise in EMF values is detected then check temperature threshold for any samples in the buffer back till MaxSamplesBetweenTriggerPoints.
            if (emfMinimumThresholdTriggered && newDataPoint.EmfAboveThreshold)
            {
                // The window is the newest point plus MaxSamplesBetweenTriggerPoints earlier ones,
                // and FirstOrDefault takes the oldest match; with the setting at 5, six points are
                // searched. The current point is in the window, so a point rising in both at once
                // triggers here.
                DataPoint tmpTrigger = _buffer.TakeLast(MaxSamplesBetweenTriggerPoints + 1).FirstOrDefault(i => i.TmpAboveThreshold);
                if (tmpTrigger != null)
                {
                    // The earlier sample is the one before the temperature trigger, and is null if
                    // that trigger was the first point ever buffered.
                    bathLevelEmfDetected = new BathLevelEmfDetected(newDataPoint.Sample, tmpTrigger.PreviousSample, newDataPoint.EmfDelta);
                    _detected = true;
                    return true;
                }
            }

            // If rise in temperature values is detected then check the EMF threshold for any samples in the buffer back till MaxSamplesBetweenTriggerPoints.
            if (newDataPoint.TmpAboveThreshold)
            {
                // Reached only when the EMF-led check did not fire; the matching point supplies
                // both the earlier sample and the EMF change.
                DataPoint emfTrigger = _buffer.TakeLast(MaxSamplesBetweenTriggerPoints + 1).FirstOrDefault(i => i.EmfAboveMinimum && i.EmfAboveThreshold);
                if (emfTrigger != null)
                {
                    bathLevelEmfDetected = new BathLevelEmfDetected(newDataPoint.Sample, emfTrigger.PreviousSample, emfTrigger.EmfDelta);
                    _detected = true;
                    return true;
                }
            }

            _previousSample = sample;

            return false;
        }

        private void CalculateSlopes(DataPoint newDataPoint)
        {
            // The new point was appended just before this call, so it is the last entry.
            int curentIndex = _buffer.Count - 1;

            // With offset 3 and five points, index 4 is compared with index 1: temperatures 20.0
            // and 20.6 at sample indices 10 and 13 give 0.2 per sample. With too few points the
            // slope stays NaN.
            int tmpIndex = curentIndex - TmpPreviousSampleOffset;
            if (tmpIndex >= 0)
            {
                double currentTmp = newDataPoint.Sample.Temperature;
                double previousTmp = _buffer[tmpIndex].Sample.Temperature;
                double tmpSum = currentTmp - previousTmp;
                
                double indexOffset = newDataPoint.Sample.SampleIndex - _buffer[tmpIndex].Sample.SampleIndex;
                    
                newDataPoint.TmpSlope = tmpSum / indexOffset;
            }

            int emfIndex = curentIndex - EmfPreviousSampleOffset;
            if (emfIndex >= 0)
            {
                double currentEmf = newDataPoint.Sample.Emf;
                double previousEmf = _buffer[emfIndex].Sample.Emf;
                double emfSum = currentEmf - previousEmf;
                
                double indexOffset = newDataPoint.Sample.SampleIndex - _buffer[emfIndex].Sample.SampleIndex;

                newDataPoint.EmfSlope = emfSum / indexOffset;
                // The absolute change over the same span; it is what a detection reports.
                newDataPoint.EmfDelta = Math.Abs(currentEmf - previousEmf);
            }
        }

        #endregion
    }
}
