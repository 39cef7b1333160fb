using System;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Result;

namespace Cynerix.MultilabGlobal.Service.General.Component
{
    /// <summary>
    /// Base class for a window signal analyzer.
    /// </summary>
    public class WindowSignalAnalyzerBase : SignalAnalyzerBase
    {
        #region fields

        /// <summary>
        /// The fields below hide members of the same name in the base classes. The "not set"
        /// sentinels are NaN, or -1 for the length and channel, and Initialize checks for them.
        /// </summary>
        private int _numberOfSamplesInWindow;
        private Collection<double> _samplesBuffer;
        private bool _evaluationReady;
        private double _windowLength = -1;
        private double _windowHeight = double.NaN;
        private int _channelNumber = -1;
        private double _sampleInterval = double.NaN;
        private double _minimumValidValue = double.NaN;
        private double _maximumValidValue = double.NaN;

        /// <summary>
        /// Gets or sets the lenght of the window in miliseconds.
        /// </summary>
        /// <value>
        /// The length of the window.
        /// </value>
        public double WindowLength { get { return _windowLength; } set { _windowLength = value; } }

        /// <summary>
        /// Gets or sets the height of the window.
        /// </summary>
        /// <value>
        /// The height of the window.
        /// </value>
        public double WindowHeight { get { return _windowHeight; } set { _windowHeight = value; } }

        /// <summary>
        /// Gets or sets the channel number.
        /// </summary>
        /// <value>
        /// The channel number.
        /// </value>
        public int ChannelNumber { get { return _channelNumber; } set { _channelNumber = value; } }

        /// <summary>
        /// Gets or sets the sample interval in miliseconds.
        /// </summary>
        /// <value>
        /// The sample interval.
        /// </value>
        public double SampleInterval { get { return _sampleInterval; } set { _sampleInterval = value; } }

        /// <summary>
        /// Gets or sets if the evaluation is ready for calculation.
        /// </summary>
        /// <value>
        /// <c>true</c> if [evaluation ready]; otherwise, <c>false</c>.
        /// </value>
        public bool EvaluationReady { get { return _evaluationReady; } set { _evaluationReady = value; } }

        /// <summary>
        /// Gets or sets the samples buffer.
        /// </summary>
        /// <value>
        /// The samples buffer.
        /// </value>
        public Collection<double> SamplesBuffer { get { return _samplesBuffer; } set { _samplesBuffer = value; } }

        /// <summary>
        /// Gets or sets the number of samples in window.
        /// </summary>
        /// <value>
        /// The number of samples in window.
        /// </value>
        public int NumberOfSamplesInWindow { get { return _numberOfSamplesInWindow; } set { _numberOfSamplesInWindow = value; } }


         /// <summary>
        /// Gets or sets the minimum valid value.
        /// </summary>
        /// <value>
        /// The minimum valid value.
        /// </value>
        public double MinimumValidValue { get { return _minimumValidValue; } set { _minimumValidValue = value; } }

        /// <summary>
        /// Gets or sets the maximum valid value.
        /// </summary>
        /// <value>
        /// The maximum valid value.
        /// </value>
        public double MaximumValidValue { get { return _maximumValidValue; } set { _maximumValidValue = value; } }
        #endregion fields 

        /// <summary>
        /// Determines whether [is buffer filled completely].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is buffer filled completely]; otherwise, <c>false</c>.
        /// </returns>
        protected bool BufferIsFilledCompletely()
        {
            // This is only meaningful after Initialize, which creates the buffer. Before that,
            // SamplesBuffer is null.
            return SamplesBuffer.Count() == NumberOfSamplesInWindow;
        }

        /// <summary>
        /// Determines whether [is sample in range].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is sample in range]; otherwise, <c>false</c>.
        /// </returns>
        protected bool SampleIsInRange()
        {
            // This has a side effect: it also stores the result in EvaluationReady. Max and Min
            // throw InvalidOperationException on an empty buffer. For example, samples 1500 to
            // 1503 with a WindowHeight of 3 give true.
            return EvaluationReady = (SamplesBuffer.Max() - SamplesBuffer.Min()) <= WindowHeight;
        }

        /// <summary>
        /// Returns the number of samples in the given window with the current sample interval
        /// </summary>
        /// <returns>The number of samples in the window</returns>
        protected int GetNumberOfSamplesInWindow()
        {
            // For example, a 2000 ms window with a 100 ms interval gives 20 samples. Math.Round
            // uses banker's rounding, so 2.5 becomes 2. An interval of 0 gives infinity, and
            // casting that to int does not give a usable count.
            return (int)Math.Round(WindowLength / SampleInterval);
        }

        /// <summary>
        /// Determines whether this analyzer performing measuremsnt
        /// </summary>
        /// <returns>false as default</returns>
        public virtual bool MeasurementIsDone()
        {
            return false;
        }

        private static void ThrowException(string message)
        {
            throw new NotProperlyInitializedException(message);
        }

        /// <summary>
        /// Listener on after that an evaluationresult is found
        /// </summary>
        /// <param name="evaluationresult">the result</param>
        protected override void OnAfterEvaluationFound(EvaluatedResult evaluationresult)
        {
            base.OnAfterEvaluationFound(evaluationresult);
            // Clearing the buffer means the next evaluation starts from an empty window. The base
            // class still blocks a second firing.
            SamplesBuffer.Clear();
        }

        /// <summary>
        /// Check if the given parameters initialized correctly 
        /// </summary>
        protected override void Initialize()
        {
            // The base checks run first, so missing type, unit or quality is reported before the
            // window settings.
            base.Initialize();
            if (double.IsNaN(_sampleInterval))
            {
                ThrowException("Signal analyzer is not properly initialized (SampleInterval is not set.).");
            }

            if (_channelNumber == -1)
            {
                ThrowException("Signal analyzer is not properly initialized (ChannelNumber is not set.).");
            }

            if (double.IsNaN(_windowHeight))
            {
                ThrowException("Signal analyzer is not properly initialized (WindowHeight is not set.).");
            }

            if (_windowLength == -1)
            {
                ThrowException("Signal analyzer is not properly initialized (WindowLenght is not set.).");
            }

            if (double.IsNaN(_minimumValidValue))
            {
                ThrowException("Signal analyzer is not properly initialized (Minimum valid value is not set.).");
            }

            if (double.IsNaN(_maximumValidValue))
            {
                ThrowException("Signal analyzer is not properly initialized (Maximum valid value is not set.).");
            }

            // The sample count is fixed here from the current WindowLength and SampleInterval.
            // Changing either one later has no effect until Initialize runs again.
            _numberOfSamplesInWindow = GetNumberOfSamplesInWindow();
            // Each Initialize call starts with a fresh, empty buffer and discards any samples
            // already collected.
            _samplesBuffer = new Collection<double>();
        }

    }
}
