/*
 * Immutable record for one calibration value with its name, value type, unit and optional
 * precision; Name defaults to empty.
 */
using System;

namespace Cynerix.IoT.CloudMessages.Calibration
{
    public record CalibrationData
    {
        public CalibrationData()
        {
            Name = String.Empty;
        }

        public string Name { get; init; }
        public object Value { get; init; }
        public IoT.CloudMessages.Common.ValueDataType ValueType { get; init; }
        public IoT.CloudMessages.Common.Unit Unit { get; init; }
        public int? Precision { get; init; }
    }
}
