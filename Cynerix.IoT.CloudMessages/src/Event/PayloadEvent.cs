/*
 * Immutable record for one device event; with no constructor, every string and the Extensions
 * array stay null unless initialized.
 */
using System;

namespace Cynerix.IoT.CloudMessages.Event
{
    // The data payload that will be sent.
    public record PayloadEvent
    {
        public Guid DeviceId { get; init; }
        public string DeviceName { get; init; }
        public string Type { get; init; }
        public string Code { get; init; }
        public string Category { get; init; }
        public string Detail { get; init; }
        public ExtendedPropertyItem[] Extensions { get; init; }
    }
}
