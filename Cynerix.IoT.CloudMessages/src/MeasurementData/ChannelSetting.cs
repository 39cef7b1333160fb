/*
 * Init-only record for one channel setting: an untyped value with its type tag, unit and optional
 * precision.
 */
using Cynerix.IoT.CloudMessages.Common;

namespace Cynerix.IoT.CloudMessages.MeasurementData;

public record ChannelSetting
{
    public string Name { get; init; }
    public ValueDataType ValueType { get; init; }
    public object Value { get; init; } = null!;
    public Unit Unit { get; init; }
    public int? Precision { get; init; }

    public ChannelSetting()
    {
        Name = string.Empty;
    }
}
