/*
 * Defines the "Downloading to disk" task, which starts with a single
 * CopyInstallersCreateTmpInstallFolderTaskItem, and the abstract base for its items, whose Task
 * property returns the owning task typed as CopyInstallersTask.
 */
using DeployAgent.App.SensorLab.CleanResources;
using DeployAgent.App.SensorLab.CopyInstallers;
using DeployAgent.Utils;

namespace DeployAgent.App.SensorLab
{
    public class CopyInstallersTask : SensorLabTask
	{
        public CopyInstallersTask(SensorLabPackage package)
			: base(package, "CopyInstallers", "Downloading to disk")
		{
			TaskItems.Add(new CopyInstallersCreateTmpInstallFolderTaskItem(this));
		}
	}

	public abstract class CopyInstallersTaskItem : SensorLabTaskItem
	{
        protected CopyInstallersTaskItem(CopyInstallersTask task, string name, string description = null)
			: base(task, name, description)
		{
		}

        public new CopyInstallersTask Task
		{
			get { return base.Task as CopyInstallersTask; }
		}
	}
}
