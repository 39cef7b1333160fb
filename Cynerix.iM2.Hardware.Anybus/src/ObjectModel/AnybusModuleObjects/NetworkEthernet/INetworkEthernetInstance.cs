using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkEthernet
{
    /// <summary>
    /// Provides access to the instance of the network Ethernet object.
    /// </summary>
    internal interface INetworkEthernetInstance : IInstanceBase
    {
        /// <summary>
        /// The attribute number is passed straight through, and the response comes back as raw
        /// bytes.
        /// </summary>
        ObjectMessageDataParserWrapper<byte[]> GetAttribute(ushort attributeToRetrieve);
    }
}
