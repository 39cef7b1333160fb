/*
 * Writes each sample's first value into its frame's Value; a later RawValue assignment on the same
 * frame replaces it.
 */
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    internal sealed class ValueTracker : FlowTracker
    {
        #region Constructor

        internal ValueTracker(Flow flow) : base(flow) { }

        #endregion

        #region Methods

        protected override void DoInternalWork(Sample sample)
        {
            Flow[sample].Value = sample.Values[0].Value;
        } 

        #endregion
    }
}
