using System;

namespace Cynerix.IoT.CloudMessages.Calibration {
    /// <summary>
    /// Consumable meta information and the provided calibrations.
    /// </summary>
    public record ConsumableData {
        /// <summary>
        /// Serial number of consumable.
        /// </summary>
        public string Id { get; init; } = string.Empty;
        /// <summary>
        /// QR version of consumable, if available.
        /// </summary>
        public string Name { get; init; } = string.Empty;
        /// <summary>
        /// Name as seen by the operator of what the consumable is, e.g. "Bag".
        /// </summary>
        public string Type { get; init; } = string.Empty;
        /// <summary>
        /// Performed calibrations.
        /// </summary>
        public CalibrationsData[] Calibrations { get; init; } = Array.Empty<CalibrationsData>();
    }
}
