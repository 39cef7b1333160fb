using Cynerix.iM2.Hardware.Anybus.Message;
using System;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkEthernet
{
    /// <summary>
    /// Represents an instance belonging to the "Network Object (Ethernet)".
    /// <para>For a description of the object (its attributes, commands and data formats), please see
    /// the object description document "Anybus CompactCom 30 Object Descriptions", "Network (Ethernet) object".</para>
    /// </summary>
    internal sealed class NetworkEthernetInstance : InstanceBase, INetworkEthernetInstance
    {
        /// <summary>Initializes a new instance of the <see cref="Cynerix.iM2.Hardware.AnybusModuleObjects.NetworkEthernetInstance"/> class.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <param name="parent">The parent <see cref="NetworkEthernetObject"/>.</param>
        /// <summary>
        /// Attribute numbers of the network Ethernet instance, as the ushort GetAttribute takes.
        /// </summary>
        internal static class AttributeNumber
        {
            public const ushort MACAddress = 1;
            public const ushort Port2MACAddress = 3;
        }

        public NetworkEthernetInstance(UInt16 instanceId, INetworkEthernetObject parent)
            : base(instanceId, parent)
        {
        }

        /// <summary>
        /// Gets the NetworkEthernet object value for a given attribute.
        /// This will return the bytes for the attribute requested.
        /// For a descriptive list of the attributes see the <see cref="INetworkEthernetInstance.Attribute"/> enumeration.
        /// </summary>
        /// <returns>If successful <see cref="ObjectMessageDataParserWrapper{T}"/> containing an array of bytes with the number of elements according to the attribute value.
        /// Otherwise <see cref="ObjectMessageDataParserWrapper{T}"/> containing an exeption or an error message.</returns>
        public ObjectMessageDataParserWrapper<Byte[]> GetAttribute(UInt16 attributeToRetrieve)
        {
            // The attribute number is passed as UInt16, unlike the byte casts used elsewhere. The
            // reply bytes are returned unchanged, with no length or byte-order handling.
            return new ObjectMessageDataParserWrapper<Byte[]>(
              this.CreateCommand((byte)ObjectCommandCode.GetAttribute, attributeToRetrieve),
              (responeMessageData) => { return responeMessageData; });
        }
    }
}
