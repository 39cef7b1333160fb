using System;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The TZI value of a time zone in the registry (REG_TZI_FORMAT): Bias, StandardBias and
    /// DaylightBias as 32-bit integers, then the standard and daylight transition dates as SYSTEMTIMEs.
    /// </summary>
    public class RegistryTimeZoneInformation
    {
        public RegistryTimeZoneInformation(byte[] tzi)
        {
            // 44 bytes: three 4-byte biases (12) plus two 16-byte SYSTEMTIMEs (32).
            if (tzi == null || tzi.Length != 44)
                throw new ArgumentException("Information size is incorrect", "tzi");

            // In minutes, where UTC = local time + Bias.
            Bias = BitConverter.ToInt32(tzi, 0);
            StandardBias = BitConverter.ToInt32(tzi, 4);
            DaylightBias = BitConverter.ToInt32(tzi, 8);
            // The standard date starts at 12, after the three biases, and the daylight date at 28,
            // after the 16-byte standard date.
            StandardDate = ReadSystemTime(tzi, 12);
            DaylightDate = ReadSystemTime(tzi, 28);
        }

        public int Bias { get; private set; }

        public int StandardBias { get; private set; }

        public int DaylightBias { get; private set; }

        public SystemTime StandardDate { get; private set; }

        public SystemTime DaylightDate { get; private set; }

        /// <summary>
        /// Eight 16-bit fields in SYSTEMTIME order. A Year of 0 marks a yearly rule, where Day
        /// gives the week of the month.
        /// </summary>
        private static SystemTime ReadSystemTime(byte[] data, int offset)
        {
            return new SystemTime
            {
                Year = BitConverter.ToUInt16(data, offset),
                Month = BitConverter.ToUInt16(data, offset + 2),
                DayOfWeek = BitConverter.ToUInt16(data, offset + 4),
                Day = BitConverter.ToUInt16(data, offset + 6),
                Hour = BitConverter.ToUInt16(data, offset + 8),
                Minute = BitConverter.ToUInt16(data, offset + 10),
                Second = BitConverter.ToUInt16(data, offset + 12),
                Milliseconds = BitConverter.ToUInt16(data, offset + 14)
            };
        }
    }
}
