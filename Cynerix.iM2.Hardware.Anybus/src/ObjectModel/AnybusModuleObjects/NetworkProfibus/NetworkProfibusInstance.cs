using Cynerix.iM2.Hardware.Anybus.Message;
using System;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkProfibus
{
    /// <summary>
    /// Represents an instance belonging to the "Network Object (PROFIBUS DP)".
    /// <para>For a description of the object (its attributes, commands and data formats), please see
    /// the object description document "Anybus CompactCom 40 Object Descriptions", Network (PROFIBUS DP) object.</para>
    /// </summary>
    /// <remarks>For updates refer to <a href="http://www.anybus.com">http://www.anybus.com</a>.</remarks>
    internal sealed class NetworkProfibusInstance : InstanceBase, INetworkProfibusInstance
    {
        /// <summary>Initializes a new instance of the <see cref="Cynerix.iM2.Hardware.AnybusModuleObjects.NetworkProfibusInstance"/> class.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <param name="parent">The parent <see cref="NetworkProfibusObject"/>.</param>
        public NetworkProfibusInstance(UInt16 instanceId, INetworkProfibusObject parent)
            : base(instanceId, parent)
        {
        }
    }
}
