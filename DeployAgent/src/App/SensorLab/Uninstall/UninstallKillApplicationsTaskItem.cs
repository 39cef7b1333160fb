/*
 * Stops the client, the service with its child processes, and the steel driver before
 * uninstalling, ignoring any failure such as a process that is not running.
 */
using System;
using DeployAgent.Utils;

namespace DeployAgent.App.SensorLab.Uninstall
{
    public class UninstallKillApplicationsTaskItem : UninstallTaskItem
    {
        public UninstallKillApplicationsTaskItem(UninstallTask task)
            : base(task, "Kill applications before uninstall", "Closing applications")
        {
        }

        public override void Execute()
        {
            Try(() => ProcessHelper.KillProcess(SensorLabPackage.MLG_CLIENT_EXE));
            // The tree kill runs before the plain kill of the same service executable.
            Try(() => ProcessHelper.KillProcessTree(SensorLabPackage.MLG_SERVICE_EXE));
            Try(() => ProcessHelper.KillProcess(SensorLabPackage.MLG_SERVICE_EXE));
            Try(() => ProcessHelper.KillProcess(SensorLabPackage.WSSTEELDRIVER_EXE));
        }

        /// <summary>
        /// Runs the action and reports whether it succeeded, swallowing every exception.
        /// </summary>
        private bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
