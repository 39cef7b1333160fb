/*
 * Models the network PROFIBUS object as a singleton, created on first access, that registers
 * instance 1 in its constructor.
 */
namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkProfibus
{
    internal sealed class NetworkProfibusObject : ObjectBase<INetworkProfibusInstance>, INetworkProfibusObject
    {
                private static NetworkProfibusObject _singletonInstance;
                public static NetworkProfibusObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new NetworkProfibusObject());
        internal NetworkProfibusObject() : base(ObjectId.NetworkProfibus)
        {
            // No other instance is added, and the Attribute enum numbers the object-level
            // attributes 1 to 4.
            Instances.Add(1, new NetworkProfibusInstance(1, this));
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
