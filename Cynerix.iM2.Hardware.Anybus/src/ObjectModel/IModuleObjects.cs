using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Anybus;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkConfiguration;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkEthernet;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkProfibus;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.ApplicationData;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Ethernet;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel
{
    /// <summary>
    /// Provides the objects used by the driver.
    /// </summary>
    internal interface IModuleObjects
    {
        /// <summary>
        /// Each property gives one object; GetResponse passes an incoming message on to whichever
        /// object it addresses.
        /// </summary>
        IAnybusObject AnybusObject { get; }

        INetworkObject NetworkObject { get; }

        INetworkConfigurationObject NetworkConfigurationObject { get; }

        INetworkProfibusObject NetworkProfibusObject { get; }

        INetworkEthernetObject NetworkEthernetObject { get; }

        IApplicationDataObject ApplicationDataObject { get; }

        /// <summary>
        /// EthernetObject is a host application object with id 249, while the objects above are
        /// module objects with low ids.
        /// </summary>
        IEthernetObject EthernetObject { get; }

        /// <summary>
        /// Gets the response of the addressed object to a message.
        /// </summary>
        /// <param name="message">The received message.</param>
        /// <returns>The response message.</returns>
        IObjectMessage GetResponse(IObjectMessage message);
    }
}
