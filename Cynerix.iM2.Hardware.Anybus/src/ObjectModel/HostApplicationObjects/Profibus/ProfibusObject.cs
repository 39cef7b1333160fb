/*
 * Holds the Profibus object and its instance 1. The object itself (instance 0) refuses every
 * command, while messages for instance 1 are routed to ProfibusInstance.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Profibus
{
    internal class ProfibusObject : ObjectBase<IProfibusInstance>, IProfibusObject
    {
        #region Singleton

        private static ProfibusObject _singletonInstance;

        /// <summary>
        /// Built on first access, so instance 1 is created only then.
        /// </summary>
        public static ProfibusObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new ProfibusObject());

        #endregion Singleton

        /// <summary>
        /// Attribute of the object.
        /// </summary>
        internal enum Attribute : byte
        {
            Name = 1,
            Revision = 2,
            NumberOfInstances = 3,
            HighestInstanceNumber = 4
        }

        internal ProfibusObject() : base(ObjectId.ProfibusObject)
        {
            // This entry is what makes instance id 1 valid for this object.
            Instances.Add(1, new ProfibusInstance(instanceId: 1, parent: this));
        }

        /// <inheritdoc />
        public override IObjectMessage GetResponse(byte commandCode, ushort commandExtension,byte[] msgData)
        {
            // The command code, extension and data are all ignored. Every request to instance 0
            // gets a not-supported reply.
            return CreateNotSupportedResponse(commandCode, commandExtension);
        }
    }
}
