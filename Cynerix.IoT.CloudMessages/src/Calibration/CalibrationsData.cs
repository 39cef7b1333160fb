using System;

namespace Cynerix.IoT.CloudMessages.Calibration {
    /// <summary>
    /// Data for a single calibration.
    /// </summary>
    public record CalibrationsData {
        /// <summary>
        /// An ID to identify the calibration. Will be re-generated from the API for every new calibration packet.
        /// </summary>
        public Guid Id { get; init; }
        /// <summary>
        /// Calibration time.
        /// </summary>
        public DateTime Timestamp { get; init; }
        /// <summary>
        /// The calibrated channels for this calibration.
        /// </summary>
        public CalibratedChannel[] CalibratedChannels { get; init; }
    }
}
