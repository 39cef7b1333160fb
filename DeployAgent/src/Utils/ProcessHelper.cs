using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.ServiceProcess;

namespace DeployAgent.Utils
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Runs a program and waits for it. A non-zero exit code throws a Win32Exception with that
        /// code, e.g. msiexec's 3010 (reboot required) or 1602 (cancelled by the user).
        /// </summary>
        public static void RunProcess(string fileName, string arguments)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new Win32Exception(process.ExitCode);
                }
            }
        }

        /// <summary>
        /// Ends every process of that name ("x.exe" or "x").
        /// </summary>
        public static void KillProcess(string processName)
        {
            foreach (var process in Process.GetProcessesByName(StripExtension(processName)))
            {
                using (process)
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }
        }

        /// <summary>
        /// Ends every process of that name together with the processes they started.
        /// </summary>
        public static void KillProcessTree(string processName)
        {
            foreach (var process in Process.GetProcessesByName(StripExtension(processName)))
            {
                using (process)
                {
                    KillTree(process.Id);
                }
            }
        }

        /// <summary>
        /// Waits until the Windows service runs; a timeout throws System.ServiceProcess.TimeoutException.
        /// </summary>
        public static void WaitForWindowsServiceRunning(string serviceName, TimeSpan timeout)
        {
            using (var service = new ServiceController(serviceName))
            {
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
        }

        private static void KillTree(int processId)
        {
            // Children are found through WMI, by the id of the process that started them.
            using (var searcher = new ManagementObjectSearcher("SELECT ProcessId FROM Win32_Process WHERE ParentProcessId = " + processId))
            {
                foreach (var child in searcher.Get().Cast<ManagementObject>())
                {
                    KillTree(Convert.ToInt32(child["ProcessId"]));
                }
            }
            try
            {
                using (var process = Process.GetProcessById(processId))
                {
                    process.Kill();
                }
            }
            catch (ArgumentException)
            {
                // already ended
            }
        }

        private static string StripExtension(string processName)
        {
            return processName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                ? processName.Substring(0, processName.Length - 4)
                : processName;
        }
    }
}
