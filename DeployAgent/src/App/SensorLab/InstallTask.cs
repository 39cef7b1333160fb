/*
 * Defines the installation step of the package, adding its service install, client install and
 * hardware ID items in that order.
 */
using DeployAgent.App.SensorLab.Install;

namespace DeployAgent.App.SensorLab
{
    public class InstallTask : SensorLabTask
    {
        public InstallTask(SensorLabPackage package)
            : base(package, "Installation", "Product installation")
        {
            TaskItems.Add(new InstallServiceTaskItem(this));
            TaskItems.Add(new InstallClientTaskItem(this));
            TaskItems.Add(new HardwareIdTaskItem(this));
        }
    }
}
