/*
 * Identifies a device by GUID, along with its stations, which default to an empty array.
 */
using System;

namespace Cynerix.IoT.CloudMessages.HeatNumberUpdateV2
{
    public record Device
    {
        public Guid Id { get; init; }

        public Station[] Stations { get; init; } = Array.Empty<Station>();
    }
}
