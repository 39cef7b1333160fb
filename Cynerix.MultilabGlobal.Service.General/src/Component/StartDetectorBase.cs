/*
 * Base for start detectors, which report a start either as a flag through StartDetected or as the
 * triggering sample through StartDetectedOnSample. Each raise is logged first. Initialize requires
 * ChannelNumber and StartDebounce to be moved off their -1 default and then creates an empty
 * sample buffer. DoInternalWork throws unless a subclass overrides it, so a detector that is
 * active when a sample arrives needs its own override.
 */
using System.Collections.ObjectModel;

using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.General.Component
{
    [System.CLSCompliant(false)]
    public abstract class StartDetectorBase : ComponentBase
    {
        #region Constructors

        protected StartDetectorBase()
        {

        }
        #endregion constructors

        #region Fields

        /// <summary>
        /// -1 means the value is unset, and Initialize rejects it. Any other value passes,
        /// including other negative numbers.
        /// </summary>
        protected int _channelNumber = -1;

        protected int _startDebounce = -1;

        /// <summary>
        /// Stays null until Initialize runs. InitializeComponent calls Initialize only once, so the
        /// buffer is created a single time.
        /// </summary>
        protected Collection<double> _samplesBuffer;

        #endregion Feilds


        #region Event and delegates

        public delegate void StartIsDetectedEventHandler(bool startdetected);

        public event StartIsDetectedEventHandler StartDetected;

        /// <summary>
        /// Both the log entry and the event happen only when there is at least one subscriber. With
        /// none, the detection is dropped without a trace.
        /// </summary>
        protected virtual void RaiseStartDetected(bool detected)
        {
            var startDetectedEvent = StartDetected;
            if (startDetectedEvent != null)
            {
                MlgLogger.Instance.WriteLogEntryAssync($"StartDetected in {ToString()} detected = {detected}",
                    CategorySource.DataEngine,
                    System.Diagnostics.TraceEventType.Information,
                    PriorityFilter.Low);
                startDetectedEvent(detected);
            }
        }

        public delegate void StartIsDetectedOnSampleEventHandler(Sample.Sample sample);

        public event StartIsDetectedOnSampleEventHandler StartDetectedOnSample;


        protected virtual void RaiseStartDetectedOnSample(Sample.Sample sample)
        {
            var startDetectedOnSampleEvent = StartDetectedOnSample;
            if (startDetectedOnSampleEvent != null)
            {
                // The sample is dereferenced only when there are subscribers, so a null sample
                // throws only in that case.
                MlgLogger.Instance.WriteLogEntryAssync($"StartDetectedOnSample in {ToString()} detected on {sample.Timestamp.ToString()}",
                   CategorySource.DataEngine,
                   System.Diagnostics.TraceEventType.Information,
                   PriorityFilter.Low);
                startDetectedOnSampleEvent(sample);
            }
        }
        #endregion Event and delegates


        #region properties

        public int ChannelNumber
        {
            get { return _channelNumber; }

            set { _channelNumber = value; }
        }
        public int StartDebounce
        {
            get { return _startDebounce; }

            set { _startDebounce = value; }
        }
        #endregion properties

        #region Ctor

        #endregion Ctor

        #region Helpers
        /// <summary>
        /// Thrown with the <paramref name="message"/> passed to the function
        /// </summary>
        /// <param name="message">message to use</param>
        [System.Diagnostics.DebuggerStepThrough]
        protected static void ThrowException(string message)
        {
            throw new NotProperlyInitializedException(message);
        }
        #endregion Helpers

        #region ComponentBase
        protected override void DoInternalWork(Sample.Sample sample)
        {
            throw new System.NotImplementedException("DoInternalWork has to be implemented by child classes");
        }

        protected override void Initialize()
        {
            // ChannelNumber is checked first, so when both values are unset only the channel
            // message is reported.
            if (_channelNumber == -1)
            {
                ThrowException("Start detector is not properly initialized (ChannelNumber is not set.).");
            }

            if (_startDebounce == -1)
            {
                ThrowException("Start detector is not properly initialized (StartDebounce is not set.).");
            }

            // This runs only after both checks pass, so a failed Initialize leaves the buffer
            // null.
            _samplesBuffer = new Collection<double>();
        }
        #endregion ComponentBase
    }
}
