/*
 * Defines the deinstallation step, adding four items in this order: it stops running applications,
 * uninstalls the service, runs the verification item, then uninstalls the client.
 */
using DeployAgent.App.SensorLab.Uninstall;
using DeployAgent.Core;

namespace DeployAgent.App.SensorLab
{
    public class UninstallTask : SensorLabTask
    {
        public UninstallTask(SensorLabPackage package)
            : base(package, "Deinstallation", "Product deinstallation")
        {
            TaskItems.Add(new UninstallKillApplicationsTaskItem(this));
            TaskItems.Add(new UninstallServiceTaskItem(this));
            TaskItems.Add(new UninstallVerificationTaskItem(this));
            TaskItems.Add(new UninstallClientTaskItem(this));
        }
    }
}
