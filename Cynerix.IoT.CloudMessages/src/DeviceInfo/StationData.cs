/*
 * Immutable station record holding its channels; Type and Name default to empty, but Channels
 * stays null unless initialized.
 */
using System;

namespace Cynerix.IoT.CloudMessages.DeviceInfo
{
    public record StationData
    {
        public StationData()
        {
            Type = String.Empty;
            Name = String.Empty;
        }

        public Guid Id { get; init; }

        public string Type { get; init; }

        public string Name { get; init; }

        public ChannelData[] Channels { get; init; }

    }
}
