/*
 * Derives a machine identifier from a disk serial number. On Unix it returns whatever
 * LinuxDiskSerial gives; otherwise it asks WMI for a non-USB disk drive. The WMI path reports
 * failures inside the result rather than throwing, carrying either the trimmed serial or the
 * exception text and message.
 */
using System;
using System.Linq;
using System.Management;

namespace Cynerix.MultilabGlobal.Licensing.Generators
{
    public class HardwareIdGenerator : IHardwareIdGenerator
    {
        public HardwareIdResult TryGetHardwareId()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // WMI is not available on Mono; read the disk serial from the kernel instead.
                return LinuxDiskSerial.TryGet();
            }

            string serial = string.Empty;

            try
            {
                // Excluding the USB interface keeps USB-attached drives out; the first disk WMI
                // returns supplies the identifier.
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("Select SerialNumber From Win32_DiskDrive WHERE InterfaceType <> 'USB'");

                ManagementObject firstDisk = managementObjectSearcher.Get().OfType<ManagementObject>().FirstOrDefault();

                // With no matching disk the result is still successful, but HardwareId is empty.
                if (firstDisk != null)
                {
                    serial = firstDisk["SerialNumber"].ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the query or from reading the serial ends up here, and
                // HardwareId is empty rather than null.
                return new HardwareIdResult
                {
                    Success = false,
                    HardwareId = string.Empty,
                    Exception = ex.ToString(),
                    ExceptionMessage = ex.Message
                };
            }

            return new HardwareIdResult
            {
                Success = true,
                HardwareId = serial
            };
        }
    }

    public class HardwareIdResult
    {
        public bool Success { get; set; }

        public string HardwareId { get; set; }

        public string ExceptionMessage { get; set; }

        public string Exception { get; set; }
    }
}
