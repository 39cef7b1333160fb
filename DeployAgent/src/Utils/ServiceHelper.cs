/*
 * Drives Windows services toward a target state and changes their start type. EnsureRunning and
 * EnsureStopped read a service's status once through ServiceController. They then chain the
 * control calls and waits needed from that status, using goto case so each intermediate state
 * reuses the steps of the next one. ChangeStartMode works below ServiceController: it opens the
 * service control manager and then the service through advapi32, and asks ChangeServiceConfig to
 * alter only the start type. The public methods share no state and can be called in any order.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace DeployAgent.Utils
{
    public static class ServiceHelper
    {
        /// <summary>
        /// Passed for each ChangeServiceConfig setting that must keep its current value, since
        /// Win32 reads this all-ones value as "leave unchanged".
        /// </summary>
        private const uint SERVICE_NO_CHANGE = uint.MaxValue;
        private const uint SERVICE_QUERY_CONFIG = 1;
        private const uint SERVICE_CHANGE_CONFIG = 2;
        private const uint SC_MANAGER_ALL_ACCESS = 983103U;

        // Change the start mode (and some params we don't use here)
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig(IntPtr hService, uint nServiceType, uint nStartType,
            uint nErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId,
            [In] char[] lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, uint dwAccess);

        /// <summary>
        /// Returns once the service reports Running. Each WaitForStatus throws
        /// System.ServiceProcess.TimeoutException if timeout passes, and some paths wait twice, so
        /// the whole call can take up to about twice timeout.
        /// </summary>
        public static void EnsureRunning(string service, TimeSpan timeout)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            var sc = new ServiceController(service);
            switch (sc.Status)
            {
                case ServiceControllerStatus.Running:
                    return;
                case ServiceControllerStatus.Paused:
                    sc.Continue();
                    goto case ServiceControllerStatus.StartPending;
                case ServiceControllerStatus.PausePending:
                    sc.WaitForStatus(ServiceControllerStatus.Paused, timeout);
                    // PausePending waits for Paused and then reuses the Paused branch: Continue,
                    // then wait for Running.
                    goto case ServiceControllerStatus.Paused;
                case ServiceControllerStatus.Stopped:
                    sc.Start();
                    goto case ServiceControllerStatus.StartPending;
                case ServiceControllerStatus.StopPending:
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    // StopPending first waits for Stopped, then falls into the Stopped branch to
                    // Start and wait for Running.
                    goto case ServiceControllerStatus.Stopped;
                case ServiceControllerStatus.StartPending:
                case ServiceControllerStatus.ContinuePending:
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    break;
            }
        }

        /// <summary>
        /// Mirror of EnsureRunning that ends once the service reports Stopped. A starting or
        /// continuing service is waited to Running and a pausing one to Paused before Stop is sent,
        /// so StartPending, for example, runs wait Running, Stop, wait Stopped.
        /// </summary>
        public static void EnsureStopped(string service, TimeSpan timeout)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            var sc = new ServiceController(service);
            switch (sc.Status)
            {
                case ServiceControllerStatus.Stopped:
                    return;
                case ServiceControllerStatus.PausePending:
                    sc.WaitForStatus(ServiceControllerStatus.Paused, timeout);
                    goto case ServiceControllerStatus.Running;
                case ServiceControllerStatus.Paused:
                case ServiceControllerStatus.Running:
                    sc.Stop();
                    goto case ServiceControllerStatus.StopPending;
                case ServiceControllerStatus.StopPending:
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    break;
                case ServiceControllerStatus.StartPending:
                case ServiceControllerStatus.ContinuePending:
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    goto case ServiceControllerStatus.Running;
            }
        }


        public static void ChangeStartMode(ServiceController svc, ServiceStartMode mode)
        {
            // Null machine and database names select the local computer's active service database.
            var scManagerHandle = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (scManagerHandle == IntPtr.Zero)
            {
                throw new ExternalException("Open Service Manager Error");
            }

            var serviceHandle = OpenService(scManagerHandle, svc.ServiceName, SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG);
            if (serviceHandle == IntPtr.Zero)
            {
                throw new ExternalException("Open Service Error");
            }

            // The cast (uint)mode works because ServiceStartMode's values match the Win32
            // start-type codes, for example Disabled is 4. Every other setting is passed as
            // SERVICE_NO_CHANGE or null, so it is left as it is.
            var result = ChangeServiceConfig(
                serviceHandle,
                SERVICE_NO_CHANGE,
                (uint)mode,
                SERVICE_NO_CHANGE,
                null,
                null,
                IntPtr.Zero,
                null,
                null,
                null,
                null);

            if (result == false)
            {
                // The error code is read right after the failed call, before other interop calls
                // can overwrite it, and turned into its system message for the exception text.
                var nError = Marshal.GetLastWin32Error();
                var win32Exception = new Win32Exception(nError);
                throw new ExternalException("Could not change service start type: "
                    + win32Exception.Message);
            }
        }
    }
}
