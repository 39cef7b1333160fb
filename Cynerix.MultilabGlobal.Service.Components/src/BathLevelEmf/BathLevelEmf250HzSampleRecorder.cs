/*
 * Collects wired bath-level EMF samples from AdsManager for one place in batches and returns them
 * indexed once recording ends. Every 41st processed sample triggers a fetch covering
 * StartTimestamp up to that sample's timestamp. The fetched samples are appended to a buffer, and
 * StartTimestamp moves forward so the next batch starts where this one ended.
 * RetrieveIndexedSamples deactivates the recorder and fetches the last span up to the given end
 * point. It then passes the whole buffer to AdsManager with lastIndex to be indexed. Place must be
 * set before Initialize, and StartTimestamp before activation.
 */
using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Service.General.Beckhoff;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.Components.BathLevelEmf
{
    public class BathLevelEmf250HzSampleRecorder : ComponentBase
    {
        private int _counter;

        private List<TimeAwareSample> _bufferTimeAwareSamples = new List<TimeAwareSample>();

        public Places Place { get; set; }

        protected override void Initialize()
        {
            _counter = 0;
            if (Place == Places.Undefined)
            { 
                throw new ArgumentException("Parameter not initialized", nameof(Place));
            }
        }

        protected override void OnActivated()
        {
            if (StartTimestamp == -1)
            {
                throw new ArgumentException("Parameter not initialized", nameof(StartTimestamp));
            }
        }

        protected override void DoInternalWork(Sample sample)
        {
            _counter++;
            // The counter goes up on each sample, so calls 1 to 40 return at once and call 41
            // fetches and resets it to 0.
            if (_counter <= 40)
            {
                return;
            }

            var endTimestamp = sample.Timestamp;
            var timeAwareSamples = AdsManager.GetWiredBathLevelEmfSamples(Place, StartTimestamp, endTimestamp);
            _bufferTimeAwareSamples.AddRange(timeAwareSamples);

            StartTimestamp = sample.Timestamp;
            _counter = 0;
        }

        public Sample[] RetrieveIndexedSamples(long endPointTimestamp, double lastIndex)
        {
            Deactivate();
            var timeAwareSamples = AdsManager.GetWiredBathLevelEmfSamples(Place, StartTimestamp, endPointTimestamp);
            _bufferTimeAwareSamples.AddRange(timeAwareSamples);

            return AdsManager.IndexBathLevelEmfSamples(_bufferTimeAwareSamples.ToArray(), lastIndex);
        }

        /// <summary>
        /// A value of -1 means not set, and OnActivated throws in that case.
        /// </summary>
        public long StartTimestamp { get; set; } = -1;
    }
}
