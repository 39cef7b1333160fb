namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Represents a wireless steel module.
    /// </summary>
    public interface IWirelessSteelModule : IModule
    {
        /// <summary>
        /// Gets the requested place.
        /// The dip switch setting the module had when it was first detected.
        /// </summary>
        byte RequestedPlace { get; }

        /// <summary>
        /// Accepts the module as part of the network.
        /// </summary>
        void Accept();
    }
}
