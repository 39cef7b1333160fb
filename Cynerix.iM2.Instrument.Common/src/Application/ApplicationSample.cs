/*
 * A sample holding a timestamp, a fractional sample index and a collection of application-specific
 * values, with a multi-line text dump for logging.
 */
using System;
using System.Text;

namespace Cynerix.iM2.Instrument.Common.Application
{
    public class ApplicationSample : SampleWithValues<ApplicationSampleValue>
    {
        private long _timestamp = 0;
        public long Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        /// <summary>
        /// Starts at -1 until a caller assigns an index, so an unset index prints as -1 in
        /// ToString.
        /// </summary>
        private double _sampleIndex = -1;
        public double SampleIndex
        {
            get { return _sampleIndex; }
            set { _sampleIndex = value; }
        }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("Timestamp: {0} Sample Index: {1}", _timestamp, _sampleIndex);
            // The count is read only when Values is not null; with three values the header reads "
            // Values (3)", followed by one tab-indented line per value.
            builder.AppendFormat(" Values ({0})", Values != null ? Values.Count : 0);
            builder.AppendLine();
            if (Values != null && Values.Count > 0)
            {
                foreach (ApplicationSampleValue value in Values)
                {
                    builder.AppendLine("\t" + value.ToString());
                }
            }
            return builder.ToString();
        }

    }

    /// <summary>
    /// Abstract base for the entries stored in ApplicationSample.Values; it adds no members of its
    /// own to ISampleValue.
    /// </summary>
    public abstract class ApplicationSampleValue : ISampleValue
    {
        protected ApplicationSampleValue()
        {
        }
    }
}
