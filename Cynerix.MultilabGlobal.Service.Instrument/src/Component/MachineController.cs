/*
 * Renames the local Windows computer through a P/Invoke declaration of SetComputerNameEx. The
 * class also declares a GetComputerName import and the enum of name formats the Windows API
 * accepts.
 */
namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Text;

    using Microsoft.Win32;

    using Cynerix.MultilabGlobal.Service.General.Argument;
    using Cynerix.MultilabGlobal.Service.General;
    using Cynerix.MultilabGlobal.Clients.Classes;

    /// <summary>
    /// The machine controller.
    /// </summary>
    public static class MachineController
    {
        /// <summary>
        /// The integer values follow the Windows COMPUTER_NAME_FORMAT enumeration and must stay at
        /// these numbers when marshalled.
        /// </summary>
        private enum COMPUTER_NAME_FORMAT : int
        {
            ComputerNameNetBIOS = 0,
            ComputerNameDnsHostname = 1,
            ComputerNameDnsDomain = 2,
            ComputerNameDnsFullyQualified = 3,
            ComputerNamePhysicalNetBIOS = 4,
            ComputerNamePhysicalDnsHostname = 5,
            ComputerNamePhysicalDnsDomain = 6,
            ComputerNamePhysicalDnsFullyQualified = 7,
        }

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            internal static extern bool SetComputerNameEx(
                COMPUTER_NAME_FORMAT NameType,
                [MarshalAs(UnmanagedType.LPTStr)]string lpBuffer);

            [DllImport("Kernel32", CharSet = CharSet.Auto)]
            internal static extern bool GetComputerName(
                StringBuilder buffer,
                ref uint size);
        }

        /// <summary>
        /// Sets the physical DNS host name to the given string. It returns the native call's
        /// success flag directly and does not read any Win32 error code.
        /// </summary>
        public static bool ChangeBiosAndDnsName(string name)
        {
            return NativeMethods.SetComputerNameEx(COMPUTER_NAME_FORMAT.ComputerNamePhysicalDnsHostname, name);
        }
    }
}
