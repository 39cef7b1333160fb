using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    /// <summary>
    /// The consumables of the device instance.
    /// </summary>
    public record Consumable
    {
        /// <summary>
        /// The unique identifier of the consumable.
        /// </summary>
        public string      Id   { get; init; }  = string.Empty;

        /// <summary>
        /// The name of the consumable.
        /// </summary>
        public string      Name { get; init; }  = string.Empty;

        /// <summary>
        /// The type specification of the consumable, e.g. battery, sensor, etc.
        /// </summary>
        public string      Type { get; init; }  = string.Empty;
    }
}
