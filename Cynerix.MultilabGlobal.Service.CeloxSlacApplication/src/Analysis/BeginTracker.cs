/*
 * Opens a new frame in the shared Flow for each sample, stamped with the sample's timestamp.
 */
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    internal sealed class BeginTracker : FlowTracker
    {
        internal BeginTracker(Flow flow) : base(flow) { }

        protected override void DoInternalWork(Sample sample)
        {
            var frame = new Frame()
            {
                Timestamp = sample.Timestamp
            };
            // Flow.Add throws if a frame with this timestamp already exists.
            Flow.Add(frame);
        }
    }
}
