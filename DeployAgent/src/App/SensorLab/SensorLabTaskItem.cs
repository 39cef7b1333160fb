/*
 * Base class for SensorLab task items that exposes the owning task typed as SensorLabTask, or null
 * if the task is another type.
 */
using DeployAgent.Core;

namespace DeployAgent.App.SensorLab
{
    public abstract class SensorLabTaskItem : TaskItem
    {
        protected SensorLabTaskItem(SensorLabTask task, string name, string description = null)
            : base(task, name, description)
        {
        }

        public new SensorLabTask Task { get { return base.Task as SensorLabTask; } }
    }
}
