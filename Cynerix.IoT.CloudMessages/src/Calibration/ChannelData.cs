using System;

namespace Cynerix.IoT.CloudMessages.Calibration {
    /// <summary>
    /// Description of a calibrated measurement channel.
    /// </summary>
    public record ChannelData {
        /// <summary>
        /// ID of channel of station.
        /// </summary>
        public Guid Id { get; init; }
        /// <summary>
        /// Channel function like "Calculated Delta/Standard".
        /// </summary>
        public string Name { get; init; } = string.Empty;
    }
}
