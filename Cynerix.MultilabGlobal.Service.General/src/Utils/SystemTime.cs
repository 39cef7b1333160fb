using System.Runtime.InteropServices;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The Win32 SYSTEMTIME structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SystemTime
    {
        /// <summary>
        /// Field order and ushort widths must stay as they are, because the sequential layout is
        /// marshalled field by field.
        /// </summary>
        public ushort Year;
        public ushort Month;
        public ushort DayOfWeek;
        public ushort Day;
        public ushort Hour;
        public ushort Minute;
        public ushort Second;
        public ushort Milliseconds;
    }
}
