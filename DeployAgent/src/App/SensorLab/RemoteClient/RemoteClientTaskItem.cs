/*
 * Base for remote client steps; Task hides the base property and returns null if the owning task
 * is not a RemoteClientTask.
 */
namespace DeployAgent.App.SensorLab.RemoteClient
{
    public abstract class RemoteClientTaskItem : SensorLabTaskItem
    {
        protected RemoteClientTaskItem(RemoteClientTask task, string name, string description = null) : base(task, name, description) { }

        public new RemoteClientTask Task
        {
            get { return base.Task as RemoteClientTask; }
        }
    }
}
