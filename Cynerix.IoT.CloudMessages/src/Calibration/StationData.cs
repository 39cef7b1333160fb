using System;

namespace Cynerix.IoT.CloudMessages.Calibration {
    /// <summary>
    /// Description of a single calibrated measurement station.
    /// </summary>
    public record StationData {
        /// <summary>
        /// ID of the measurement device.
        /// </summary>
        public Guid Id { get; init; }
        /// <summary>
        /// Name of the measurement device.
        /// </summary>
        public string Name { get; init; } = string.Empty;
        /// <summary>
        /// Type of the measurement device.
        /// </summary>
        public string Type { get; init; } = string.Empty;
        /// <summary>
        /// List of calibrated measurement channels of a particular measurement device like a "Detector 1".
        /// </summary>
        public ChannelData[] Channels { get; init; } = Array.Empty<ChannelData>();
    }
}
