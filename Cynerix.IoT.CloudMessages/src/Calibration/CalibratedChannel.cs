/*
 * Immutable record pairing a channel Id with its calibration entries, which default to an empty
 * array.
 */
using System;

namespace Cynerix.IoT.CloudMessages.Calibration
{
    public record CalibratedChannel
    {
        public CalibratedChannel()
        {
            CalibrationData = System.Array.Empty<CalibrationData>();
        }

        public Guid Id { get; init; }

        public CalibrationData[] CalibrationData { get; init; }
    }
}
