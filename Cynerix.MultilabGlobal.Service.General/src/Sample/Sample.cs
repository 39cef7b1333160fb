/*
 * Groups the SampleValue entries taken at one moment with a timestamp and an index, and can also
 * hold an array of nested samples.
 */
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.Constants;
using Cynerix.MultilabGlobal.Service.General.Channel;




namespace Cynerix.MultilabGlobal.Service.General.Sample
{
    public class Sample
    {
        #region Member
        /// <summary>
        /// There is no setter, so callers fill or clear this list in place, and every reader sees
        /// the same instance.
        /// </summary>
        private List<SampleValue> _values = new List<SampleValue> ();
        private long _timestamp = 0;
        /// <summary>
        /// -1 is the default until a caller assigns an index, for example to tell an unset sample
        /// apart from index 0.
        /// </summary>
        private double _sampleIndex = -1;
        #endregion

        #region Properties
        public List<SampleValue> Values
        {
            get { return _values; }
        }
        public long Timestamp 
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        public double SampleIndex
        {
            get 
            {
                return _sampleIndex;
            }
            set 
            { 
                _sampleIndex = value;
            }
        }
        
        public Sample[] Samples { get; set; }

        #endregion
    }

}
