using Cynerix.IoT.CloudMessages.Common;
using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    /// <summary>
    /// measure setting
    /// </summary>
    public record MeasurementSetting
    {
        /// <summary>
        /// the name of the measurement settings
        /// </summary>
        public string Name { get; init; } = string.Empty;
        /// <summary>
        /// data type
        /// </summary>
        public ValueDataType ValueType { get; init; }
        /// <summary>
        /// setting value of measurement 
        /// </summary>
        public object? Value { get; init; }
        /// <summary>
        /// unit for setting value
        /// </summary>
        public Unit? Unit { get; init; }

        /// <summary>
        /// intended number of significant digits after the decimal point
        /// </summary>
        public int? Precision { get; init; }
    }
}
