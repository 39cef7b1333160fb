/*
 * Marks a sample's frame as the start only when TrackStart is called; the regular per-sample work
 * does nothing.
 */
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    internal sealed class StartTracker : FlowTracker
    {
        #region Constructor

        internal StartTracker(Flow flow) : base(flow) { }

        #endregion

        #region Methods

        internal void TrackStart(Sample sample)
        {
            Flow[sample].FlagStarted = true;
        }

        protected override void DoInternalWork(Sample sample)
        {
        }

        #endregion
    }
}
