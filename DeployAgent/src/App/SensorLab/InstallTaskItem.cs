/*
 * Base class for installation task items that exposes the owning task typed as InstallTask, or
 * null if the task is another type.
 */
namespace DeployAgent.App.SensorLab
{
    public abstract class InstallTaskItem : SensorLabTaskItem
    {
        protected InstallTaskItem(InstallTask task, string name, string description = null)
            : base(task, name, description)
        {
        }

        public new InstallTask Task { get { return base.Task as InstallTask; } }
    }
}
