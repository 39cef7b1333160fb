using System;

namespace Cynerix.IoT.CloudMessages.SystemHealth;

/// <summary>
/// Health of one device at a moment; StatusCode is one of the <see cref="SystemHealthStatusOptions"/> texts.
/// </summary>
public record DeviceData
{
    public Guid Id { get; init; }
    public DateTime DateTime { get; init; }
    public string StatusCode { get; init; } = string.Empty;
}
