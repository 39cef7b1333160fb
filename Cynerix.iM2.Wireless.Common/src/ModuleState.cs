namespace Cynerix.iM2.Wireless.Common
{
    /// <summary>
    /// The state of a module.
    /// </summary>
    public enum ModuleState
    {
        /// <summary>
        /// The module was just detected but has not been accepted or rejected yet.
        /// </summary>
        New,
        /// <summary>
        /// The module has been accepted to be part of the network.
        /// </summary>
        Accepted,
        /// <summary>
        /// The module has been rejected and will therefore not part of the network.
        /// </summary>
        Rejected,
        /// <summary>
        /// The module was deprecated because acceptance could not be confirmed, the module can be found again later, though.
        /// </summary>
        Deprecated,
        /// <summary>
        /// The module is in an unknown state.
        /// </summary>
        Unknown,
        /// <summary>
        /// The module is currently being updated.
        /// </summary>
        FirmwareUpdate,
        /// <summary>
        /// The module no longer leaves its state; the driver still counts it as connected.
        /// </summary>
        Stuck
    }
}
