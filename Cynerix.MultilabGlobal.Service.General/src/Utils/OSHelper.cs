/*
 * Reports whether the running operating system is Windows 10, as classified by
 * OSVersionExtension's GetOperatingSystem.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    public static class OSHelper
    {
        public static bool IsWindows10()
        {
            if (OSVersionExtension.OSVersion.GetOperatingSystem() == OSVersionExtension.OperatingSystem.Windows10)
            {
                return true;
            }
            return false;
        }
    }
}
