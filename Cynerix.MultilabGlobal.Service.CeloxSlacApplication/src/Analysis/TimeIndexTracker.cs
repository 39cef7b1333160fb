/*
 * Sets each frame's TimeIndex from the sample index scaled by 1000.
 */
using System;

using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    internal sealed class TimeIndexTracker : FlowTracker
    {
        #region Constructor

        internal TimeIndexTracker(Flow flow) : base(flow) { }

        #endregion

        #region Methods

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer, e.g. 1.2346 gives 1235, and it throws
        /// OverflowException outside the Int32 range.
        /// </summary>
        protected override void DoInternalWork(Sample sample)
        {
            // convert to milli seconds
            Flow[sample].TimeIndex = Convert.ToInt32(sample.SampleIndex * 1000d);
        }

        #endregion
    }
}
