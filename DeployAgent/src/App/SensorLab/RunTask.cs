/*
 * Defines the step that runs the applications, adding the service run item and then the client run
 * item.
 */
using DeployAgent.App.SensorLab.Run;

namespace DeployAgent.App.SensorLab
{
    public class RunTask : SensorLabTask
    {
        public RunTask(SensorLabPackage package)
            : base(package, "Run", "Run applications")
        {
            TaskItems.Add(new RunServiceTaskItem(this));
            TaskItems.Add(new RunClientTaskItem(this));
        }
    }
}
