using System;

namespace Cynerix.IoT.CloudMessages.SystemHealth;

/// <summary>
/// The "SystemHealth" payload: one status entry per device.
/// </summary>
public record PayloadDeviceSystemHealth
{
    public DeviceData[] Devices { get; init; } = Array.Empty<DeviceData>();
}
