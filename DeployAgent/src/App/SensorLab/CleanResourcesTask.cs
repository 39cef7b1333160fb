/*
 * Builds the Clean Resources task as an ordered list of items: three fixed items, then one final
 * item chosen by operating system. CleanResourcesTaskItem gives those items a Task property typed
 * as CleanResourcesTask.
 */
using DeployAgent.App.SensorLab.CleanResources;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.App.SensorLab
{
    public class CleanResourcesTask : SensorLabTask
	{
		public CleanResourcesTask(SensorLabPackage package)
			: base(package, "CleanResources", "Clean Resources")
		{
			TaskItems.Add(new CleanResourcesDeleteTmpInstallFolderTaskItem(this));
			TaskItems.Add(new CleanResourcesZipDeployAgentTaskItem(this));
			TaskItems.Add(new CleanResourcesSaveVersionInfo(this));

			// Exactly one final item is added: the Win10 variant when OSHelper.IsWindows10() is
			// true, the other variant otherwise.
			if (OSHelper.IsWindows10())
            {
				TaskItems.Add(new CleanResourcesMakeFinalWin10TaskItem(this));
            }
            else
            {
                TaskItems.Add(new CleanResourcesMakeFinalTaskItem(this));
            }
		}
	}

	public abstract class CleanResourcesTaskItem : SensorLabTaskItem
	{
		protected CleanResourcesTaskItem(CleanResourcesTask task, string name, string description = null)
			: base(task, name, description)
		{
		}

		/// <summary>
		/// The as-cast yields null once TaskItem.Dispose has cleared the base task reference.
		/// </summary>
		public new CleanResourcesTask Task
		{
			get { return base.Task as CleanResourcesTask; }
		}
	}
}
