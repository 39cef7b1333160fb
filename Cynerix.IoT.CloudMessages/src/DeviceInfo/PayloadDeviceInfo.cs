using System;

namespace Cynerix.IoT.CloudMessages.DeviceInfo
{
    // The data payload that will be sent.
    // Would normally be called class but the constructor is to support the strange logic in the UWP exchange to handle version backwards compatibility
    public record PayloadDeviceInfo
    {
        public PayloadDeviceInfo()
        {
            CustomerName = String.Empty;
            CustomerLocation = String.Empty;
            CustomerCity = String.Empty;
        }

        public const string PayloadType = "Device";

        /// <summary>
        /// Getter-only with no init, so every instance carries Guid.Empty and initializers cannot
        /// set it.
        /// </summary>
        [Obsolete("No longer used. Send an empty GUID for backwards compatibility")]
        public Guid CustomerId { get; } = Guid.Empty;

        public string CustomerName { get; init; }
        public string CustomerLocation { get; init; }
        public string CustomerCity { get; init; }
        /// <summary>
        /// Unlike the strings above, Devices gets no default and stays null unless set.
        /// </summary>
        public DeviceData[] Devices { get; init; }
    }
}
