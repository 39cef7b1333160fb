/*
 * Closes each sample's frame by copying the Flow's running Status into it, creating the frame if
 * needed.
 */
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    internal sealed class EndTracker : FlowTracker
    {
        internal EndTracker(Flow flow) : base(flow) { }

        protected override void DoInternalWork(Sample sample)
        {
            Flow[sample].Accept(Flow);
        }
    }
}
