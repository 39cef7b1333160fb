/*
 * Init-only record holding one timestamped calculation result, with an untyped value described by
 * its type tag, unit and optional precision.
 */
using System;
using Cynerix.IoT.CloudMessages.Common;

namespace Cynerix.IoT.CloudMessages.MeasurementData;

public record CalculationData
{
    public DateTime Timestamp { get; init; }
    public string Name { get; init; }
    public ValueDataType ValueType { get; init; }
    /// <summary>
    /// Value is null until an initializer sets it, despite its non-nullable type.
    /// </summary>
    public object Value { get; init; } = null!;
    public Unit Unit { get; init; }
    public int? Precision { get; init; }
    public string? RelationalOperator { get; init; }

    public CalculationData()
    {
        Name = string.Empty;
    }
}
