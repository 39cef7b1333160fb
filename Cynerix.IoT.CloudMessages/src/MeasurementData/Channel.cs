/*
 * Channel record bundling channel and evaluation setup arrays under an Id and name.
 */
using System;

namespace Cynerix.IoT.CloudMessages.MeasurementData;

public record Channel
{
    public Guid Id { get; init; }
    public string Name { get; init; }
    /// <summary>
    /// Record equality compares these arrays by reference.
    /// </summary>
    public ChannelSetup[] ChannelSetup { get; init; } = null!;
    public EvaluationSetup[] EvaluationSetup { get; init; } = null!;

    public Channel()
    {
        Name = string.Empty;
    }
}
