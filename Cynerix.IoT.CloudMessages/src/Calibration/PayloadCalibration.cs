using System;

namespace Cynerix.IoT.CloudMessages.Calibration {
    /// <summary>
    /// A betalift payload that holds calibration data, which should be provided by the API.
    /// </summary>
    public record PayloadCalibration {
        /// <summary>
        /// The payload types that is always set for calibration payloads.
        /// </summary>
        public const string PayloadType = "Calibration";
        /// <summary>
        /// ID of the customer.
        /// </summary>
        [Obsolete("No longer used. Send an empty GUID for backwards compatibility")]
        public Guid CustomerId { get; } = Guid.Empty;
        /// <summary>
        /// Name of the customer company.
        /// </summary>
        public string CustomerName { get; init; } = string.Empty;
        /// <summary>
        /// City where the customer is located.
        /// </summary>
        public string CustomerCity { get; init; } = string.Empty;
        /// <summary>
        /// Location in the customer facility of this Raspberry based station.
        /// </summary>
        public string CustomerLocation { get; init; } = string.Empty;
        /// <summary>
        /// ID of this Raspberry based station.
        /// </summary>
        public Guid DeviceId { get; init; }
        /// <summary>
        /// Asset tag number, might be empty.
        /// </summary>
        public string DeviceName { get; init; } = string.Empty;
        /// <summary>
        /// The type of this Raspberry based station.
        /// </summary>
        public string DeviceType { get; init; } = string.Empty;
        /// <summary>
        /// The stations composed of measuring devices that can report calibrations.
        /// </summary>
        public StationData[] Stations { get; init; } = Array.Empty<StationData>();
        /// <summary>
        /// Set of consumables currently connected to this device.
        /// </summary>
        public ConsumableData[] Consumables { get; init; } = Array.Empty<ConsumableData>();
    }
}
