/*
 * One timestamped numeric sample; unlike the setting records, Value is a double.
 */
using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData;

public record ChannelData
{
    public DateTime Timestamp { get; init; }
    public double Value { get; init; }
}
