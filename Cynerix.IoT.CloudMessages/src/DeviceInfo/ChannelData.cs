/*
 * Immutable record naming a channel by Id; Name stays null unless initialized.
 */
using System;

namespace Cynerix.IoT.CloudMessages.DeviceInfo
{
    public record ChannelData
    {
        public Guid Id { get; init; }

        public string Name { get; init; }

    }
}
