/*
 * Base for samples carrying typed values; each instance starts with its own empty collection,
 * which callers fill but cannot replace.
 */
using System.Collections.ObjectModel;
using Cynerix.iM2.Instrument.Common;

namespace Cynerix.iM2.Instrument
{
    public abstract class SampleWithValues<T>: Sample where T: ISampleValue
    {
        public Collection<T> Values
        {
            get { return _values; }
        }
        private Collection<T> _values = new Collection<T>();
    }
}
