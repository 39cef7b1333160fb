/*
 * Identifies a station by GUID within the older heat number update.
 */
using System;

namespace Cynerix.IoT.CloudMessages.HeatNumberUpdate
{
    public record Station
    {
        public Guid Id { get; init; }
    }
}
