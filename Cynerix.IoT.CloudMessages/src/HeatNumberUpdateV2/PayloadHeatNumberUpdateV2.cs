/*
 * Defines the second heat number update payload, tagged HeatnumberUpdate2, which groups stations
 * under each of several devices.
 */
using System;

namespace Cynerix.IoT.CloudMessages.HeatNumberUpdateV2
{
    public record PayloadHeatNumberUpdateV2
    {
        public const string PayloadType = "HeatnumberUpdate2";

        public string HeatNumber { get; init; } = string.Empty;

        [Obsolete("No longer used. Send an empty GUID for backwards compatibility")]
        public Guid CustomerId { get; } = Guid.Empty;

        public DateTime? StartDateTime { get; init; }

        /// <summary>
        /// This defaults to an empty array, so an unset list reads as no devices rather than null.
        /// </summary>
        public Device[] Devices { get; init; } = Array.Empty<Device>();
    }
}
