using System;

namespace Cynerix.IoT.CloudMessages.DeviceInfo
{
    // The data payload that will be sent.
    // Would normally be called class but the constructor is to support the strange logic in the UWP excange to handle version backwards compatibility
    public record DeviceData
    {
        /// <summary>
        /// Unset text fields and Stations become empty instead of null; an initializer value
        /// replaces them.
        /// </summary>
        public DeviceData()
        {
            Name = String.Empty;
            Type = String.Empty;
            Stations = Array.Empty<StationData>();
        }
        public Guid Id { get; init; }
        public string Name { get; init; }
        public string Type { get; init; }
        public StationData[] Stations { get; init; }
    }
}
