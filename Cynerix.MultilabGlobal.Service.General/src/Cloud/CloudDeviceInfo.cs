/*
 * Holds a device's type text and its Guid identifier.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Cloud
{
    public class CloudDeviceInfo
    {
        public string DeviceType { get; set; }
        public Guid DeviceId { get; set; }
    }
}
