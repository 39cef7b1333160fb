using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// One value of a trend with the state of the result it comes from.
    /// </summary>
    public class TrendingValue
    {
        public double Value { get; set; }

        public ResultState ResultState { get; set; }
    }
}
