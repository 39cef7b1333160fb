/*
 * Serves Ethernet instance 1 and turns network status writes into NetworkStatusUpdated events.
 * Every set-attribute request gets an empty success reply, but only NetworkStatus does anything:
 * its first two bytes are decoded and handed to the consumer, which raises the event. No attribute
 * can be read, so every get and every other command gets a not-supported reply. The consumer is
 * created with the instance and released through the explicit IDisposable implementation.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.Utils;
using Cynerix.iM2.General.Tasks;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Ethernet
{
    internal sealed class EthernetInstance : InstanceBase, IEthernetInstance, IDisposable
    {
        /// <summary>
        /// Raising the event is posted to this consumer rather than done directly inside
        /// GetResponse. The consumer lives as long as the instance and is disposed with it.
        /// </summary>
        private readonly Consumer _eventConsumer;

        #region Events

        /// <summary>
        /// The value is bytes 0 and 1 of the NetworkStatus set-attribute data, read as a UInt16.
        /// </summary>
        public event Action<ushort> NetworkStatusUpdated;

        #endregion Events

        /// <summary>
        /// Defines all attributes of the instance.
        /// </summary>
        internal enum Attribute : byte
        {
            MacAddress = 1,
            EnableHicp = 2,
            EnableWebServer = 3,
            EnableWebAdiAccess = 5,
            EnableFtpServer = 6,
            EnableAdminMode = 7,
            NetworkStatus = 8,
        }

        public EthernetInstance(ushort instanceId, EthernetObject parent) : base(instanceId, parent)
        {
            _eventConsumer = new Consumer();
        }

        /// <inheritdoc />
        public override IObjectMessage GetResponse(byte commandCode, ushort commandExtension, byte[] msgData)
        {
            byte[] responseValue = null;
            // Command codes other than get-attribute and set-attribute fall through the switch
            // with a null value and get a not-supported reply.
            switch ((ObjectCommandCode) commandCode)
            {
                case ObjectCommandCode.GetAttribute:
                    responseValue = GetAttributeValue((Attribute) commandExtension);
                    break;
                case ObjectCommandCode.SetAttribute:
                    // Set-attribute is acknowledged with an empty success reply for every
                    // attribute number, including ones SetAttributeValue ignores.
                    SetAttributeValue((Attribute)commandExtension, msgData);
                    return CreateResponse(commandCode, commandExtension);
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
            // No attribute has a case here, so every get-attribute request on this instance is
            // answered as not supported.
            switch (attributeNumber)
            {
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes an attribute.
        /// </summary>
        /// <param name="attributeNumber">The attribute number.</param>
        /// <param name="msgData">The message data to write.</param>
        private void SetAttributeValue(Attribute attributeNumber, byte[] msgData)
        {
            if (attributeNumber == Attribute.NetworkStatus)
            {
                // The message data is posted together with the delegate. ToUInt16 reads bytes 0
                // and 1 in platform order, so {0x02, 0x00} gives 2 on a little-endian machine.
                // Data shorter than two bytes makes ToUInt16 throw when the delegate runs. The
                // event field is read only at that moment, so handlers present then are the ones
                // called.
                _eventConsumer.Post(receivedData => { NetworkStatusUpdated?.Invoke(BitConverter.ToUInt16(receivedData, 0)); }, msgData);
            }
        }

        void IDisposable.Dispose()
        {
            // Because this is an explicit interface implementation, callers must cast to
            // IDisposable to release the consumer.
            _eventConsumer?.Dispose();
        }
    }
}
