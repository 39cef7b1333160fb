/*
 * Answers requests to the EthernetIp object itself and holds its one instance under key 1.
 * GetInstance returns that instance without an id, using the fixed key 1. At object level,
 * get-attribute finds no readable attribute, so every command gets a not-supported reply.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.EthernetIp
{
    internal sealed class EthernetIpObject : ObjectBase<IEthernetIpInstance>, IEthernetIpObject
    {
        #region Singleton

        private static EthernetIpObject _singletonInstance;

        /// <summary>
        /// The object is created on first access, and its constructor registers instance 1 at that
        /// time.
        /// </summary>
        public static EthernetIpObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new EthernetIpObject());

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

        internal EthernetIpObject() : base(ObjectId.EthernetIpObject)
        {
            // Only key 1 is added here, so HasInstance is true only for 0 and 1.
            Instances.Add(1, new EthernetIpInstance(instanceId: 1, parent: this));
        }

        /// <inheritdoc />
        public IEthernetIpInstance GetInstance()
        {
            // The key is fixed at 1, and the cast depends on the entry stored under that key by
            // the constructor.
            return (IEthernetIpInstance) Instances[1];
        }

        /// <inheritdoc />
        public override IObjectMessage GetResponse(byte commandCode, ushort commandExtension,byte[] msgData)
        {
            byte[] responseValue = null;
            // Commands other than get-attribute are not looked at and fall through to the
            // not-supported reply.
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
            // No attribute has a case, so all get-attribute requests return null here.
            switch (attributeNumber)
            {
                default:
                    return null;
            }
        }
    }
}
