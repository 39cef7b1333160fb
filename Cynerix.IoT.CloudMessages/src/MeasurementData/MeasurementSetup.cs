using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    /// <summary>
    /// measurement defines measure setting group 
    /// </summary>
    public record MeasurementSetup
    {
        /// <summary>
        /// id of the measurement setting
        /// </summary>
        public Guid Id { get; init; }
        /// <summary>
        /// datetime of measurement setup changed
        /// The date and time when the setup was saved most recently
        /// </summary>
        public DateTime ChangedDateTime { get; init; }
        /// <summary>
        /// settings cotained by ONE measurement setup
        /// </summary>
        public MeasurementSetting[]? MeasurementSettings { get; init; }
    }
}
