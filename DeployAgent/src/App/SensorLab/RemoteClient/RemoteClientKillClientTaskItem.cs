/*
 * Stops the running desktop client process before installation; a failure to kill it is logged as
 * a low-priority warning and does not fail the deployment task.
 */
using System;
using DeployAgent.Logging;
using DeployAgent.Utils;

namespace DeployAgent.App.SensorLab.RemoteClient
{
    public class RemoteClientKillClientTaskItem : RemoteClientTaskItem
    {
        public RemoteClientKillClientTaskItem(RemoteClientTask task) : base(task, "Remote Client kill", "Shutting down the client") { }

        public override void Execute()
        {
            try
            {
                ProcessHelper.KillProcess(@"Cynerix.MultilabGlobal.Wpf.Client.exe");
            }
            catch (Exception exception)
            {
                Logger.Instance.Log("Failed to kill client.", exception, Priority.Low, Severity.Warning);
            }
        }
    }
}
