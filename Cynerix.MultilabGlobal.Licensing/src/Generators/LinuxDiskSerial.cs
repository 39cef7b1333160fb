using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Cynerix.MultilabGlobal.Licensing.Generators
{
    /// <summary>
    /// Linux counterpart of the WMI query in HardwareIdGenerator: the serial number the kernel (sysfs) or udev
    /// reports for the first disk that is neither virtual (loop, zram) nor attached by USB. When that serial
    /// cannot be read the result is a failure, never success with an empty id.
    /// </summary>
    internal static class LinuxDiskSerial
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        internal static HardwareIdResult TryGet()
        {
            try
            {
                var disk = Directory.GetDirectories("/sys/block").OrderBy(d => d, StringComparer.Ordinal)
                    .FirstOrDefault(d => Directory.Exists(Path.Combine(d, "device")) && !LinkTarget(d).Contains("/usb"));
                var serial = disk == null ? null : Serials(disk).FirstOrDefault(s => s.Length > 0);
                if (serial != null)
                {
                    return new HardwareIdResult { Success = true, HardwareId = serial };
                }
                return new HardwareIdResult { Success = false, HardwareId = string.Empty, ExceptionMessage = "No serial number readable for a non-USB disk" };
            }
            catch (Exception ex)
            {
                return new HardwareIdResult { Success = false, HardwareId = string.Empty, Exception = ex.ToString(), ExceptionMessage = ex.Message };
            }
        }

        private static string LinkTarget(string path)
        {
            var buffer = new byte[4096];
            var length = readlink(path, buffer, buffer.Length);
            return length > 0 ? Encoding.UTF8.GetString(buffer, 0, length) : string.Empty;
        }

        private static System.Collections.Generic.IEnumerable<string> Serials(string disk)
        {
            foreach (var file in new[] { Path.Combine(disk, "device", "serial"), Path.Combine(disk, "serial") })
            {
                if (File.Exists(file))
                    yield return File.ReadAllText(file).Trim();
            }
            // udev keeps the ATA/SCSI serial (what WMI reports as SerialNumber) in its database.
            var udev = "/run/udev/data/b" + File.ReadAllText(Path.Combine(disk, "dev")).Trim();
            if (File.Exists(udev))
            {
                foreach (var line in File.ReadAllLines(udev).Where(l => l.StartsWith("E:ID_SERIAL_SHORT=", StringComparison.Ordinal)))
                    yield return line.Substring("E:ID_SERIAL_SHORT=".Length).Trim();
            }
        }
    }
}
