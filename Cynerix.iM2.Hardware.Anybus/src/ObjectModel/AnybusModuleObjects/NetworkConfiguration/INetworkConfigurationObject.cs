using System;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkConfiguration
{
    /// <summary>
    /// Represents the network configuration object of the module.
    /// </summary>
    internal interface INetworkConfigurationObject : IObjectBase<INetworkConfigurationInstance>
    {
        /// <summary>
        /// An instance is keyed by any Enum, so every module generation can pass its own
        /// NetworkConfigurationInstanceNumber.
        /// </summary>
        void AddNetworkConfigurationInstance(Enum instanceId);

        INetworkConfigurationInstance GetNetworkConfigurationInstance(Enum instanceId);
    }
}
