/*
 * Groups the remote client deployment steps, adding the runtime check, the client shutdown and the
 * MSI installation as task items in that order.
 */
namespace DeployAgent.App.SensorLab.RemoteClient
{
    public class RemoteClientTask : SensorLabTask
    {
        public RemoteClientTask(SensorLabPackage package)
            : base(package, "RemoteClient", "Deploying the remote client")
        {
            TaskItems.Add(new RemoteClientVerifyDotnet4InstalledTaskItem(this));
            TaskItems.Add(new RemoteClientKillClientTaskItem(this));
            TaskItems.Add(new RemoteClientInstallClientTaskItem(this));
        }
    }
}
