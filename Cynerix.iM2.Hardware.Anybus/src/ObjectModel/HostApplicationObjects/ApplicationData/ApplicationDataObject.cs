/*
 * Answers requests addressed to the application data object as a whole, reached through instance
 * 0. A get-attribute request can read the instance count or the highest instance number, and the
 * custom order command replies with the order number it was given. Any other command or attribute
 * gives a null value, and GetResponse turns that into a not-supported reply. The only instance
 * registered here is the object itself, added by ObjectBase under key 0. A single instance is
 * created the first time SingletonInstance is read.
 */
using System;
using System.Linq;
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.ApplicationData
{
    internal sealed class ApplicationDataObject : ObjectBase<IInstanceBase>, IApplicationDataObject
    {
        #region Singleton

        private static ApplicationDataObject _singletonInstance;

        /// <summary>
        /// The object is built on the first read of this property and that same object is returned
        /// on every later read.
        /// </summary>
        public static ApplicationDataObject SingletonInstance => _singletonInstance ?? (_singletonInstance = new ApplicationDataObject());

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
            GetInstanceNumberByOrder = 0x10,
        }

        internal ApplicationDataObject() : base(ObjectId.ApplicationDataObject)
        {
        }

        /// <inheritdoc />
        public override IObjectMessage GetResponse(byte commandCode, ushort commandExtension, byte[] msgData)
        {
            byte[] responseValue = null;
            if (commandCode == (byte)ObjectCommandCode.GetAttribute)
            {
                // For get-attribute, the command extension carries the attribute number. A number
                // outside the enum still casts, and GetAttributeValue returns null for it.
                responseValue = GetAttributeValue((Attribute)commandExtension);
            }
            else if
                (commandCode == (byte) CustomCommandCode.GetInstanceNumberByOrder)
            {
                responseValue = GetInstanceNumberByOrder(commandExtension);
            }

            // A null value means the command or attribute was not handled, so the reply is
            // not-supported rather than an empty success.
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
            switch (attributeNumber)
            {
                case Attribute.NumberOfInstances:
                    // The count includes the object itself at key 0, so with no other instances
                    // the reply is 1, sent as two bytes in the platform's byte order.
                    return BitConverter.GetBytes((ushort)Instances.Count);
                case Attribute.HighestInstanceNumber:
                    // Keys are ushort, so Max returns a ushort and GetBytes gives two bytes. Key 0
                    // is always present, so Max never sees an empty set and returns 0 when only
                    // the object is registered.
                    return BitConverter.GetBytes(Instances.Keys.Max());
                default:
                    return null;
            }
        }

        /// <summary>
        /// Requests instance number by order.
        /// </summary>
        /// <param name="requestedOrderNumber">The requested order number.</param>
        /// <returns>The list of instance number.</returns>
        private byte[] GetInstanceNumberByOrder(ushort requestedOrderNumber)
        {
            // The requested order number is sent back unchanged, for example 3 becomes {0x03,
            // 0x00} on a little-endian machine.
            return BitConverter.GetBytes(requestedOrderNumber);
        }
    }
}
