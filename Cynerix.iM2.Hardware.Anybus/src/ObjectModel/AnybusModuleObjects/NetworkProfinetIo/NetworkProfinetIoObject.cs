/*
 * Models the network PROFINET IO object as a singleton, created on first access, that registers
 * instance 1 in its constructor.
 */
namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkProfinetIo
{
    internal sealed class NetworkProfinetIoObject : ObjectBase<INetworkProfinetIoInstance>, INetworkProfinetIoObject
    {
                private static NetworkProfinetIoObject _singletonInstance;
                public static NetworkProfinetIoObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new NetworkProfinetIoObject());
        internal NetworkProfinetIoObject() : base(ObjectId.NetworkProfiNetIo)
        {
            // Instance 1 is the only one registered; the Attribute enum numbers this object's
            // attributes 1 to 4, from Name through HighestInstanceNumber.
            Instances.Add(1, new NetworkProfinetIoInstance(1, this));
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
