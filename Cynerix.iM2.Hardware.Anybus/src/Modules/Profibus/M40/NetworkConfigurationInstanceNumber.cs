namespace Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M40
{
    /// <summary>
    /// Instance numbers of the network configuration object of Profibus M40 modules.
    /// </summary>
    internal enum NetworkConfigurationInstanceNumber : byte
    {
        /// <summary>
        /// NodeAddress is the only instance that M40 addresses on the network configuration object.
        /// </summary>
        NodeAddress = 1
    }
}
