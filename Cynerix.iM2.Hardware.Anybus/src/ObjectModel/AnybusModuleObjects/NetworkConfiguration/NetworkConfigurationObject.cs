/*
 * Models the network configuration object, which, unlike the other objects here, starts with no
 * instances. Callers add instances by enum id on demand and fetch them by the same id.
 */
using System;
using System.Linq;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkConfiguration
{
    internal class NetworkConfigurationObject : ObjectBase<INetworkConfigurationInstance>, INetworkConfigurationObject
    {
                private static INetworkConfigurationObject _singletonInstance;
                public static INetworkConfigurationObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new NetworkConfigurationObject());
        internal NetworkConfigurationObject() : base(ObjectId.NetworkConfigurationObject)
        {
        }
        /// <summary>
        /// Uses the enum's numeric value as the key and skips an id that is already present. A
        /// value outside the ushort range makes Convert.ToUInt16 throw OverflowException.
        /// </summary>
        public void AddNetworkConfigurationInstance(Enum instanceId)
        {
            var id = Convert.ToUInt16(instanceId);
            if (!Instances.Keys.Contains(id))
            {
                Instances.Add(id, new NetworkConfigurationInstance(id, this));
            }
        }
        public INetworkConfigurationInstance GetNetworkConfigurationInstance(Enum instanceId)
        {
            var id = Convert.ToUInt16(instanceId);
            // Looks the id up without a presence check, so AddNetworkConfigurationInstance must
            // have run first.
            return (INetworkConfigurationInstance)Instances[id];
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
