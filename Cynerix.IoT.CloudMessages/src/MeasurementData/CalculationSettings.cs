/*
 * Init-only record for one calculation setting, shaped like CalculationData but without a
 * timestamp or relational operator.
 */
using Cynerix.IoT.CloudMessages.Common;

namespace Cynerix.IoT.CloudMessages.MeasurementData;

public record CalculationSettings
{
    public string Name { get; init; }
    public ValueDataType ValueType { get; init; }
    public object Value { get; init; } = null!;
    public Unit Unit { get; init; }
    public int? Precision { get; init; }

    public CalculationSettings()
    {
        // Name defaults to empty rather than null.
        Name = string.Empty;
    }
}
