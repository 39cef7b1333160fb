/*
 * Base class for shutdown task items that exposes the owning task typed as ShutdownTask, or null
 * if the task is another type.
 */
namespace DeployAgent.App.SensorLab
{
    public abstract class ShutdownTaskItem : SensorLabTaskItem
    {
        protected ShutdownTaskItem(ShutdownTask task, string name, string description = null)
            : base(task, name, description)
        {
        }

        public new ShutdownTask Task { get { return base.Task as ShutdownTask; } }
    }
}
