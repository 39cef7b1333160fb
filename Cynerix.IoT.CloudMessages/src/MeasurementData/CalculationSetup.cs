/*
 * Groups calculation settings and results under an Id and change time; both arrays stay null
 * unless initialized.
 */
using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData;

public record CalculationSetup
{
    public Guid Id { get; init; }
    public DateTime ChangedDateTime { get; init; }
    public CalculationSettings[] Settings { get; init; } = null!;
    public CalculationData[] Data { get; init; } = null!;
}
