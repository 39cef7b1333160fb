/*
 * Base class for deinstallation task items that exposes the owning task typed as UninstallTask, or
 * null if the task is another type.
 */
namespace DeployAgent.App.SensorLab
{
    public abstract class UninstallTaskItem : SensorLabTaskItem
    {
        protected UninstallTaskItem(UninstallTask task, string name, string description = null)
            : base(task, name, description)
        {
        }

        public new UninstallTask Task { get { return base.Task as UninstallTask; } }
    }
}
