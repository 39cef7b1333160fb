/*
 * Answers requests to the Modbus object itself and owns its single instance, registered under key
 * 1 in the constructor. The internal GetInstance returns that instance through the fixed key.
 * GetResponse handles only get-attribute, which has no readable attribute, so every request at
 * object level gets a not-supported reply.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Modbus
{
    internal sealed class ModbusObject : ObjectBase<IModbusInstance>, IModbusObject
    {
        #region Singleton

        private static ModbusObject _singletonInstance;

        /// <summary>
        /// The object is built lazily on the first read and reused, so instance 1 is created only
        /// once.
        /// </summary>
        public static ModbusObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new ModbusObject());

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

        /// <summary>
        /// Custom command codes.
        /// </summary>
        internal enum CustomCommandCode : byte
        {
            /// <summary>
            /// GetResponse in this class compares only against get-attribute, so this code gets a
            /// not-supported reply when it reaches the object itself.
            /// </summary>
            ProcessModbusMessage = 0x10
        }

        internal ModbusObject() : base(ObjectId.ModbusObject)
        {
            // Registering under key 1 lets routing find the instance when the message's instance
            // id is 1.
            Instances.Add(1, new ModbusInstance(instanceId: 1, parent: this));
        }

        /// <inheritdoc />
        internal IModbusInstance GetInstance()
        {
            // This is internal and takes no id, always returning the entry at key 1 cast to
            // IModbusInstance.
            return (IModbusInstance)Instances[1];
        }

        /// <inheritdoc />
        public override IObjectMessage GetResponse(byte commandCode, ushort commandExtension,byte[] msgData)
        {
            byte[] responseValue = null;
            // Only get-attribute is checked, and any other command code keeps the value null.
            if(commandCode == (byte)ObjectCommandCode.GetAttribute)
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
            // No attribute has a case, so all attribute numbers give null and a not-supported
            // reply.
            switch (attributeNumber)
            {
                default:
                    return null;
            }
        }

    }
}
