/*
 * Models the network object as a singleton, created on first access and returned again on later
 * calls.
 */
namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network
{
    internal sealed class NetworkObject : ObjectBase<INetworkInstance>, INetworkObject
    {
                private static NetworkObject _singletonInstance;
                public static NetworkObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new NetworkObject());
        internal NetworkObject() : base(ObjectId.NetworkObject)
        {
            // Instance 1 is the only instance this class registers, and it is added when the
            // object is constructed.
            Instances.Add(1, new NetworkInstance(1, this));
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
