/*
 * Sample types passed as event data: Sample is an empty serializable base, and TimedSample adds a
 * raw 64-bit timestamp, the gap to the previous sample and a rate-synchronized elapsed index.
 */
namespace Cynerix.iM2.Instrument.Common
{
    using System;

    [Serializable]
    public abstract class Sample : EventArgs
    {    
        protected Sample()
        {
        }
    }

    [Serializable]
    public class TimedSample : Sample
    {
        public TimedSample()
        {
        }

        public TimedSample(Int64 timestamp)
        {
            Timestamp = timestamp;
        }

        public Int64 Timestamp { get; set; }

        /// <summary>
        /// Delta between two samples
        /// </summary>
        public TimeSpan DeltaTimestamp { get; set; }

        /// <summary>
        /// Elapsed time synchronized to logical sample rate
        /// </summary>
        public virtual TimeSpan Index { get; set; }


        /// <summary>
        /// Formats the three timing fields on one line, each TimeSpan in its default text form.
        /// </summary>
        public override string ToString()
        {
            return String.Format( "Timestamp: {0}, Delta: {1}, Index: {2}", Timestamp, DeltaTimestamp, Index );
        }
    }

}
