/*
 * Defines the common shape of an outgoing device message. The constructor copies the HeaderV2
 * fields into a MessageHeaderInfo and keeps the JSON text, while each transport subclass supplies
 * its own wire bytes through Command.
 */
using System;

namespace Cynerix.IoT.CloudMessages.Generation
{
    public class MessageHeaderInfo
    {
        /// <summary>
        /// Internal, so header info can only be built from a HeaderV2 inside this assembly;
        /// afterwards CreatedOn and PayloadType are fixed while the other fields can be reassigned.
        /// </summary>
        internal MessageHeaderInfo(HeaderV2 message)
        {
            Id = message.Id;
            CreatedOn = message.CreatedOn;
            DeviceId = message.DeviceId;
            DeviceName = message.DeviceName;
            DeviceType = message.DeviceType;
            HeaderVersion = message.HeaderVersion;
            PayloadType = message.PayloadType;
        }

        public int HeaderVersion { get; set; }
        public string DeviceType { get; set; }
        public string DeviceName { get; set; }
        public Guid DeviceId { get; set; }
        public Guid Id { get; set; }
        public DateTime CreatedOn { get; }
        public string PayloadType { get; }
    }

    public abstract class MessageEnvelope
    {
        protected MessageEnvelope(HeaderV2 message, string serializedJson)
        {
            HeaderInfo = new MessageHeaderInfo(message);
            SerializedJson = serializedJson;
        }
        public MessageHeaderInfo HeaderInfo { get; }
        public string SerializedJson { get; }

        public abstract byte[] Command { get; }
        
    }
}
