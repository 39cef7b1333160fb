/*
 * Watches the second value of each sample and raises StopDetected once, the first time the most
 * recent NumberOfSamples such values are all below Threshold. After that every further sample is
 * ignored.
 */
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Components
{
    public class QuikTapSecondaryChannelStopDetector : ComponentBase
    {
        /// <summary>
        /// NaN marks the threshold as unset, and Initialize rejects it.
        /// </summary>
        public double Threshold { get; set; } = double.NaN;
        public int NumberOfSamples { get; set; } = -1;
        private readonly Queue<SampleValue> _queue = new Queue<SampleValue>();
        private bool _detected;

        public event EventHandler StopDetected;

        protected override void Initialize()
        {
            if (double.IsNaN(Threshold))
            {
                throw new NotProperlyInitializedException("Threshold is mandatory");
            }

            if (NumberOfSamples <= 0)
            {
                throw new NotProperlyInitializedException("NumberOfSamples is mandatory");
            }
        }

        protected override void DoInternalWork(Sample sample)
        {
            if (_detected)
            {
                return;
            }

            // Samples without a second value are skipped and do not touch the window.
            if (sample.Values.Count < 2)
            {
                return;
            }

            var secondaryValue = sample.Values[1];
            _queue.Enqueue(secondaryValue);
            // Keeps a sliding window of at most NumberOfSamples values by dropping the oldest.
            // With NumberOfSamples 3, the fourth value pushes out the first.
            if (_queue.Count > NumberOfSamples)
            {
                _queue.Dequeue();
            }

            // The count check means no stop is reported until the window is full. The comparison
            // is strict, so a value equal to Threshold blocks detection.
            if (_queue.Count == NumberOfSamples && _queue.All(sv => sv.Value < Threshold))
            {
                _detected = true;
                StopDetected?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
