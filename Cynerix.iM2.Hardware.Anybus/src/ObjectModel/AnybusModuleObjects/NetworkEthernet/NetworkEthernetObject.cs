/*
 * Models the network Ethernet object as a singleton, created on first access, with instance 1
 * registered at construction.
 */
namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkEthernet
{
    internal sealed class NetworkEthernetObject : ObjectBase<INetworkEthernetInstance>, INetworkEthernetObject
    {
                private static NetworkEthernetObject _singletonInstance;
                public static NetworkEthernetObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new NetworkEthernetObject());
        internal NetworkEthernetObject() : base(ObjectId.NetworkEthernet)
        {
            // This is the only instance; the PROFINET M40 module reads port MAC addresses from
            // instance 1 of the network Ethernet object.
            Instances.Add(1, new NetworkEthernetInstance(1, this));
        }
        internal enum Attribute : byte
        {
            Name = 1,
            Revision = 2,
            NumberOfInstances = 3,
            HighestInstanceNumber = 4
        }
    }
}
