/*
 * Base class for network task items that exposes the owning task typed as NetworkTask, or null if
 * the task is another type.
 */
namespace DeployAgent.App.SensorLab
{
    public abstract class NetworkTaskItem : SensorLabTaskItem
    {
        protected NetworkTaskItem(NetworkTask task, string name, string description = null)
            : base(task, name, description)
        {
        }

        public new NetworkTask Task { get { return base.Task as NetworkTask; } }
    }
}
