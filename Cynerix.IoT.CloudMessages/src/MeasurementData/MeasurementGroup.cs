using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    /// <summary>
    /// Measurements starts as an empty array, so a group built without measurements can be iterated
    /// without a null check. Equality between groups compares that array by reference, and DeviceId
    /// and StationId are Guid.Empty when not set.
    /// </summary>
    public record MeasurementGroup
    {
        /// <summary>
        /// Id of the measurement group
        /// </summary>
        public Guid Id { get; init; }
        /// <summary>
        /// Name of the measurement group
        /// </summary>
        public string? Name { get; init; }
        /// <summary>
        /// GUID of the device
        /// </summary>
        public Guid DeviceId { get; init; }
        /// <summary>
        /// Name of the device, ignored if it was not passed in device settings
        /// </summary>
        public string? DeviceName { get; init; }
        /// <summary>
        /// Type of the device
        /// </summary>
        public string? DeviceType { get; init; }
        /// <summary>
        /// GUID of Station/DecentralizedUnit
        /// </summary>
        public Guid StationId { get; init; }
        /// <summary>
        /// Model name of Station/DecentralizedUnit
        /// </summary>
        public string? StationType { get; init; }
        /// <summary>
        /// Name of Station/DecentralizedUnit
        /// </summary>
        public string? StationName { get; init; }
        /// <summary>
        /// An array of measurements 
        /// </summary>
        public Measurement[] Measurements { get; init; } = Array.Empty<Measurement>();
    }
}
