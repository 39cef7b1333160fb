using System;

namespace Cynerix.MultilabGlobal.Service.General.Beckhoff
{
    /// <summary>
    /// Encapsulates informations that helps logging the sample controller behavior
    /// for debugging purposes
    /// </summary>
    public class TimingInfo
    {
        /// <summary>
        /// Timestamp of measuring values
        /// </summary>
        public DateTime Timestamp
        {
            // This is the timestamp of the measured values, logged alongside the raw time.
            get;
            set;
        }

        /// <summary>
        /// raw measuring time
        /// </summary>
        public int SampleTime
        {
            // This is the raw time as delivered, kept without conversion.
            get;
            set;
        }
    }
}
