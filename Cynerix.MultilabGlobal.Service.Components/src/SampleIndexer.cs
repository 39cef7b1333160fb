using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.Components
{
    /// <summary>
    /// SampleIndexer calculates sample times, given the sample interval of measurement.
    /// </summary>
    [CLSCompliant(false)]
    public class SampleIndexer : General.Component.ComponentBase
    {
        private double _sampleInterval = double.NaN;
        private double _newIndex;
        private int _precission = -1;

        /// <summary>
        /// Gets or sets the sample interval in seconds
        /// </summary>
        public double SampleInterval
        {
            get
            {
                return _sampleInterval;
            }

            set
            {
                _sampleInterval = value;
            }
        }

        /// <summary>
        /// Gets or sets the start index.
        /// </summary>
        public double StartIndex
        {
            get
            {
                return _startIndex;
            }

            set
            {
                _startIndex = value;
            }
        }

        /// <summary>
        /// Add sample index to given sample.
        /// </summary>
        /// <param name="sample">Given sample.</param>
        /// <exception cref="ArgumentNullException">sample</exception>
        protected override void DoInternalWork(General.Sample.Sample sample)
        {
            if (null == sample)
            {
                throw new ArgumentNullException("sample");
            }

            // The current sample gets the running index first, and the index is then advanced for
            // the next sample.
            sample.SampleIndex = _newIndex;

            if (sample.Samples != null && sample.Samples.Any())
            {
                var count = sample.Samples.Length;
                // Sub-samples are spread evenly over one interval, ending at the outer sample's
                // index. For example, with interval 0.1, two sub-samples and index 1.0, they get
                // 0.95 and 1.0.
                var interval = _sampleInterval / count;

                for (int j = 0; j < sample.Samples.Length; j++)
                {
                    var intraSample = sample.Samples[j];
                    var newIntraSampleIndex = _newIndex - ((count - j - 1) * interval);
                    // One extra decimal is kept because the sub-interval can need finer resolution
                    // than the interval itself.
                    newIntraSampleIndex = Math.Round(newIntraSampleIndex, _precission + 1);
                    intraSample.SampleIndex = newIntraSampleIndex;
                }
            }

            _newIndex += _sampleInterval;
            // Rounding to the interval's decimal count stops floating-point drift from building up
            // over many additions. For example, 0.1 added ten times gives exactly 1.0.
            _newIndex = Math.Round(_newIndex, _precission);
        }

        /// <summary>
        /// Called after all properties are set.
        /// The start index is used if it is set.
        /// </summary>
        protected override void Initialize()
        {
            if (double.IsNaN(_sampleInterval))
            {
                throw new NotProperlyInitializedException("Sample indexer is not properly initialized (SampleInterval is not set.).");
            }

            // When StartIndex stays NaN, the index starts from 0.
            if (double.IsNaN(_startIndex) == false)
            {
                _newIndex = _startIndex;
            }

            // The precision is taken from the interval, so Initialize must run before samples are
            // processed.
            _precission = General.Utils.Utils.CalculateNumberOfDecimals(_sampleInterval);
        }

        public double _startIndex = double.NaN;
    }
}
