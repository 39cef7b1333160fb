using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.Beckhoff
{
    public static class TimeAwareSampleHelper
    {
        /// <summary>
        /// The samples after startTimestamp up to and including endTimestamp, in buffer order. The start is left
        /// out because callers fetch consecutive slices, each starting where the previous one ended.
        /// </summary>
        public static TimeAwareSample[] Filter(TimeAwareSample[] samples, long startTimestamp, long endTimestamp)
        {
            return samples.Where(s => s.Timestamp > startTimestamp && s.Timestamp <= endTimestamp).ToArray();
        }
    }
}
