using Microsoft.Win32;

namespace DeployAgent.Utils
{
    public static class OSHelper
    {
        /// <summary>
        /// True on Windows 10 (major version 10, builds before Windows 11's 22000). Read from the
        /// registry, since Environment.OSVersion reports 6.2 to programs without a Windows 10
        /// manifest; a system without that key is not Windows 10.
        /// </summary>
        public static bool IsWindows10()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                if (key == null || !int.TryParse(key.GetValue("CurrentBuildNumber", "").ToString(), out int build))
                {
                    return false;
                }
                return key.GetValue("CurrentMajorVersionNumber", 0).ToString() == "10" && build < 22000;
            }
        }
    }
}
