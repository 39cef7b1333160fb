/*
 * Carries the measurement data for one heat number: optional customer details, an optional start
 * time and the measurement groups. This one record shape serves three payload type strings: plain
 * measurement, trace data and measurement update.
 */
using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    public record PayloadMeasurement
    {
        public const string PayloadTypeMeasurement = "Measurement";
        public const string PayloadTypeMeasurementTraceData = "MeasurementTraceData";
        public const string PayloadTypeMeasurementUpdate = "MeasurementUpdate";

        public string HeatNumber { get; init; } = default!;

        /// <summary>
        /// This property has no setter or init accessor, so it always reads Guid.Empty.
        /// </summary>
        [Obsolete("No longer used. Send an empty GUID for backwards compatibility")]
        public Guid CustomerId { get; } = Guid.Empty;

        public string? CustomerName { get; init; }

        public string? CustomerCity { get; init; }

        public string? CustomerLocation { get; init; }

        public DateTime? StartDateTime { get; init; }

        /// <summary>
        /// This defaults to an empty array, so an unset list means no groups.
        /// </summary>
        public MeasurementGroup[] MeasurementGroups { get; init; } = Array.Empty<MeasurementGroup>();
    }
}
