/*
 * Switches MLGService to manual start; every exception is swallowed, so a missing service or any
 * other failure never fails the shutdown task.
 */
using System.ServiceProcess;
using DeployAgent.Utils;

namespace DeployAgent.App.SensorLab.Shutdown
{
    public class ShutdownSetServiceManualTaskItem : ShutdownTaskItem
    {
        public ShutdownSetServiceManualTaskItem(ShutdownTask task) : base(task, "Service stop", "Stopping the service") { }

        public override void Execute()
        {
            try
            {
                ServiceHelper.ChangeStartMode(new ServiceController(@"MLGService"), ServiceStartMode.Manual);
            }
            catch { }
        }
    }
}
