/*
 * Stores each sample's first value as its frame's RawValue, which also resets the frame's Value.
 */
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    internal sealed class RawValueTracker : FlowTracker
    {
        internal RawValueTracker(Flow flow) : base(flow) { }

        protected override void DoInternalWork(Sample sample)
        {
            Flow[sample].RawValue = sample.Values[0].Value;
        }
    }
}
