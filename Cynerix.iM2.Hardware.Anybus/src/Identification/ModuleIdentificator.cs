/*
 * Asks the attached module for its type, network identifier, serial number and firmware version.
 * Each request is a parser-wrapped message sent through the provider's communication manager. The
 * protocol and protocol-specific info are then derived from the network identifier, and everything
 * is packed into a ConnectedModule. The provider, protocol identifier and info collector default
 * to shared or new instances and can be replaced through internal setters.
 */
using Cynerix.iM2.Hardware.Anybus.Identification.ModuleInfo;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.Provider;

namespace Cynerix.iM2.Hardware.Anybus.Identification
{
    internal class ModuleIdentificator : IModuleIdentificator
    {
        /// <summary>
        /// The setter is internal and the getter private, so collaborators can be swapped inside
        /// the assembly but not read.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;
        internal IProtocolIdentifier ProtocolIdentifier { private get; set; } = new ProtocolIdentifier();
        internal IModuleInfoCollector InfoCollector { private get; set; } = new ModuleInfoCollector();

        public ConnectedModule Identify()
        {
            ObjectMessageDataParserWrapper<ModuleType> moduleTypeMessage = Provider.ModuleObjects.AnybusObject.GetInstance().GetModuleType();
            ModuleType moduleType = Provider.CommunicationManager.GetResponse(moduleTypeMessage);

            // The network identifier comes from network object instance 1; the other values come
            // from the Anybus object.
            ObjectMessageDataParserWrapper<UniqueModuleIdentifier> networkIdMessage = Provider.ModuleObjects.NetworkObject.GetInstance(1).GetNetworkType();
            UniqueModuleIdentifier networkId = Provider.CommunicationManager.GetResponse(networkIdMessage);

            ObjectMessageDataParserWrapper<string> serialNumberMessage = Provider.ModuleObjects.AnybusObject.GetInstance().GetSerialNumber();
            string serialNumber = Provider.CommunicationManager.GetResponse(serialNumberMessage);

            ObjectMessageDataParserWrapper<string> firmwareMessage = Provider.ModuleObjects.AnybusObject.GetInstance().GetFirmwareVersion();
            string firmwareVersion = Provider.CommunicationManager.GetResponse(firmwareMessage);

            // Both derivations use only the network identifier; the info collector may send
            // further requests for MAC addresses.
            ProtocolType protocol = ProtocolIdentifier.Identify(networkId);
            IModuleInfo moduleInfo = InfoCollector.RetrieveModuleInfo(networkId);
            return new ConnectedModule(moduleType, networkId, protocol, serialNumber, firmwareVersion, moduleInfo);
        }
    }
}
