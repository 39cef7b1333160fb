/*
 * Defines the older heat number update payload, tagged with the HeatnumberUpdate type string,
 * which names one device, its stations and an optional start time.
 */
using System;

namespace Cynerix.IoT.CloudMessages.HeatNumberUpdate
{
    [Obsolete("This class is obsolete. Use PayloadHeatNumberUpdateV2 instead.")]
    public record PayloadHeatNumberUpdate
    {
        public const string PayloadType = "HeatnumberUpdate";

        public string HeatNumber { get; init; } = default!;

        /// <summary>
        /// This property has no setter or init accessor, so callers cannot assign it and it reads
        /// Guid.Empty.
        /// </summary>
        [Obsolete("No longer used. Send an empty GUID for backwards compatibility")]
        public Guid CustomerId { get; } = Guid.Empty;

        public DateTime? StartDateTime { get; init; }

        public Guid DeviceId { get; init; }

        /// <summary>
        /// This is null unless it is set.
        /// </summary>
        public Station[] Stations { get; init; } = null!;
    }
}
