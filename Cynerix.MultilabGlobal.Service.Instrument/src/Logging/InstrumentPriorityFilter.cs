using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Instrument.Logging
{
    /// <summary>
    /// Log priorities of the instrument's data input; topic names, so they log at Low as 019's topic names do.
    /// </summary>
    public static class InstrumentPriorityFilter
    {
        public const PriorityFilter Notification = PriorityFilter.Low;
        public const PriorityFilter DataInput = PriorityFilter.Low;
        public const PriorityFilter DataInputSource = PriorityFilter.Low;
    }
}
