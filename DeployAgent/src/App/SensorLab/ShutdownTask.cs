/*
 * Defines the shutdown step of the instrument plan, with ShutdownSetServiceManualTaskItem as its
 * one item.
 */
using DeployAgent.App.SensorLab.Shutdown;

namespace DeployAgent.App.SensorLab
{
    public class ShutdownTask : SensorLabTask
    {
        public ShutdownTask(SensorLabPackage package)
            : base(package, "Shutdown", "Closing applications")
        {
            TaskItems.Add(new ShutdownSetServiceManualTaskItem(this));
        }
    }
}
