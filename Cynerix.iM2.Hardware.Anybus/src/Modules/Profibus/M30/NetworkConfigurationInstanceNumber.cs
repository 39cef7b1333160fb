namespace Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M30
{
    /// <summary>
    /// Instance numbers of the network configuration object of Profibus M30 modules.
    /// </summary>
    internal enum NetworkConfigurationInstanceNumber : byte
    {
        /// <summary>
        /// Instance 2 is skipped; each value is the instance number used to address the network
        /// configuration object.
        /// </summary>
        NodeAddress = 1,
        FunctionTag = 3,
        LocationTag = 4,
        InstallationDate = 5,
        Description = 6
    }
}
