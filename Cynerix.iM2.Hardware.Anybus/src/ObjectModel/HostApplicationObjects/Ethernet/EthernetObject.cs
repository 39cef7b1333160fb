/*
 * Answers requests to the Ethernet object itself and owns its one Ethernet instance. The
 * constructor registers instance 1 next to the object's own entry at key 0, so messages for
 * instance 1 are passed to EthernetInstance. At object level no attribute is readable, so every
 * command ends in a not-supported reply.
 */
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Ethernet
{
    internal sealed class EthernetObject : ObjectBase<IEthernetInstance>, IEthernetObject
    {
        #region Singleton

        private static EthernetObject _singletonInstance;

        /// <summary>
        /// A single object is built on first access and reused after that, so instance 1 is also
        /// created only once.
        /// </summary>
        public static EthernetObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new EthernetObject());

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

        internal EthernetObject() : base(ObjectId.EthernetObject)
        {
            // Key 1 has to match the instanceId given to the instance, because message routing
            // looks instances up by this dictionary key.
            Instances.Add(1, new EthernetInstance(instanceId: 1, parent: this));
        }

        /// <inheritdoc />
        public override IObjectMessage GetResponse(byte commandCode, ushort commandExtension, byte[] msgData)
        {
            byte[] responseValue = null;
            // Only get-attribute is considered, and any other command code leaves the value null.
            if (commandCode == (byte)ObjectCommandCode.GetAttribute)
            {
                responseValue = GetAttributeValue((Attribute)commandExtension);
            }

            if (responseValue != null)
            {
                return CreateResponse(commandCode, commandExtension, responseValue);
            }

            return CreateNotSupportedResponse(commandCode, commandExtension);
        }

        /// <summary>
        /// Reads an attribute.
        /// </summary>
        /// <param name="attributeNumber">The attribute number.</param>
        /// <returns>The value of the attribute.</returns>
        private byte[] GetAttributeValue(Attribute attributeNumber)
        {
            // With no cases, every attribute number returns null and so leads to a not-supported
            // reply.
            switch (attributeNumber)
            {
                default:
                    return null;
            }
        }
    }
}
