namespace DeployAgent.App.SensorLab.HmiClient
{
    /// <summary>
    /// The whole deployment of an HMI machine: the HMI client, set up as the remote client is.
    /// </summary>
    public class HmiClientTask : SensorLabTask
    {
        public HmiClientTask(SensorLabPackage package)
            : base(package, "HmiClient", "Deploying the HMI client")
        {
            // The runtime is checked and the client stopped before the installer runs.
            TaskItems.Add(new HmiClientVerifyDotnet4InstalledTaskItem(this));
            TaskItems.Add(new HmiClientKillClientTaskItem(this));
            TaskItems.Add(new HmiClientInstallClientTaskItem(this));
        }
    }

    public abstract class HmiClientTaskItem : SensorLabTaskItem
    {
        protected HmiClientTaskItem(HmiClientTask task, string name, string description = null) : base(task, name, description) { }

        public new HmiClientTask Task
        {
            get { return base.Task as HmiClientTask; }
        }
    }
}
