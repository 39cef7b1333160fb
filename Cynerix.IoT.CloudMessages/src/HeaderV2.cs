using System;

namespace Cynerix.IoT.CloudMessages
{
    /// <summary>
    /// The envelope every payload is sent in. Id and CreatedOn are set when the header is made; the
    /// sender fills the device fields, the payload type and the payload.
    /// </summary>
    public record HeaderV2
    {
        public HeaderV2(string source)
        {
            Source = source;
        }

        public Guid Id { get; init; } = Guid.NewGuid();
        public DateTime CreatedOn { get; init; } = DateTime.UtcNow;
        public string Source { get; init; }
        public Guid DeviceId { get; init; }
        public string DeviceName { get; init; } = string.Empty;
        public string DeviceType { get; init; } = string.Empty;
        public int HeaderVersion { get; init; }
        public string PayloadType { get; init; } = string.Empty;
        public object? Payload { get; init; }
    }
}
