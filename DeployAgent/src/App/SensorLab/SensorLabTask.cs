/*
 * Base class for the package's tasks that exposes the owning package typed as SensorLabPackage, or
 * null if the package is another type.
 */
using DeployAgent.Core;

namespace DeployAgent.App.SensorLab
{
    public abstract class SensorLabTask : Task
    {
        protected SensorLabTask(SensorLabPackage package, string name, string description = null)
            : base(package, name, description)
        {
        }

        public new SensorLabPackage Package { get { return base.Package as SensorLabPackage; } }
    }
}
