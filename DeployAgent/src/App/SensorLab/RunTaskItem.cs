/*
 * Base class for run task items that exposes the owning task typed as RunTask, or null if the task
 * is another type.
 */
namespace DeployAgent.App.SensorLab
{
    public abstract class RunTaskItem : SensorLabTaskItem
    {
        protected RunTaskItem(RunTask task, string name, string description = null)
            : base(task, name, description)
        {
        }

        public new RunTask Task { get { return base.Task as RunTask; } }
    }
}
