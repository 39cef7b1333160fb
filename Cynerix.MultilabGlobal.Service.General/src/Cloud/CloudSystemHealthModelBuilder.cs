/*
 * Builds a system-health message for one device.
 */
using System;

using Cynerix.IoT.CloudMessages.SystemHealth;

namespace Cynerix.MultilabGlobal.Service.General.Cloud
{
    public static class CloudSystemHealthModelBuilder
    {
        public static PayloadDeviceSystemHealth CreateSystemHealthUpdate(Guid deviceId)
        {
            // The timestamp comes from DateTime.UtcNow at call time, and the status code is a
            // fixed literal for every call.
            return new PayloadDeviceSystemHealth()
            {
                Devices = new DeviceData[]
                {
                    new DeviceData()
                    {
                        Id = deviceId,
                        DateTime = DateTime.UtcNow,
                        StatusCode = "All good!"
                    }
                }
            };
        }
    }
}
