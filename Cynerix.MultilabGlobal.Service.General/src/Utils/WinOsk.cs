using System.Diagnostics;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The Windows on-screen keyboard (osk.exe): started when shown, ended when hidden or closed.
    /// </summary>
    public static class WinOsk
    {
        private const string ProcessName = "osk";

        public static void Show()
        {
            if (!Process.GetProcessesByName(ProcessName).Any())
                Process.Start(ProcessName + ".exe");
        }

        public static void Hide()
        {
            Close();
        }

        public static void Close()
        {
            foreach (Process process in Process.GetProcessesByName(ProcessName))
            {
                process.Kill();
            }
        }
    }
}
