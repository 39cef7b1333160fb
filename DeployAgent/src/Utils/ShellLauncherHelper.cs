/*
 * Reads and toggles an enabled flag through the IsEnabled and SetEnabled methods of the WMI class
 * at WmiPath, opening a new ManagementClass for each call and disposing it afterwards.
 */
using System.Management;

namespace DeployAgent.Utils
{
    public class ShellLauncherHelper
    {
        public const string WmiPath = @"\\localhost\root\standardcimv2\embedded:WESL_UserSetting";

        internal ShellLauncherHelper()
        {
        }

        public bool IsEnabled()
        {
            using (var wmi = new ManagementClass(WmiPath))
            {
                // The Enabled property of the returned out-parameters object is unboxed to bool.
                return (bool)wmi.InvokeMethod("IsEnabled", null, null)["Enabled"];
            }
        }

        public void Enable()
        {
            SetEnabled(true);
        }

        public void Disable()
        {
            SetEnabled(false);
        }

        private void SetEnabled(bool isEnabled)
        {
            using (var wmi = new ManagementClass(WmiPath))
            {
                var parms = wmi.GetMethodParameters("SetEnabled");
                parms["Enabled"] = isEnabled;
                wmi.InvokeMethod("SetEnabled", parms, null);
            }
        }
    }
}
