/*
 * Identifies a station by GUID within a device of the second heat number update.
 */
using System;

namespace Cynerix.IoT.CloudMessages.HeatNumberUpdateV2
{
    public record Station
    {
        public Guid Id { get; init; }
    }
}
