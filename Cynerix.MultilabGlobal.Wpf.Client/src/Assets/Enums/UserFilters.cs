using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums
{
    /// <summary>
    /// The client's log filters for user actions; the values are 019 PriorityFilter levels (the
    /// client casts them to PriorityFilter).
    /// </summary>
    public enum UserFilters
    {
        /// <summary>Frequent user actions (settings saved): logged at low priority.</summary>
        UserHighVolume = (int)PriorityFilter.Low,

        /// <summary>Language or system-ready changes: logged at medium priority.</summary>
        SystemReadyOnOff = (int)PriorityFilter.Medium
    }
}
