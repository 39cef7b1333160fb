namespace Cynerix.MultilabGlobal.Ads.Enums
{

    /// <summary>
    /// Enum to set Notification mode.
    /// See Ads and Ads client API reference for more details.
    /// </summary>
    public enum TransferMode
    {
        /// <summary>
        /// Cyclic transfer mode
        /// </summary>
        Cyclic = 3,

        /// <summary>
        /// Only called when data has changed
        /// </summary>
        OnChange = 4,
    }
}
