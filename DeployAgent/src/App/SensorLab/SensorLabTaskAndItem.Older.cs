/*
 * SensorLab layer over the core Task and TaskItem: SensorLabTask ties a task to a
 * SensorLabPackage, and SensorLabTaskItem accepts only a SensorLabTask and exposes it through a
 * typed Task property.
 */
using System;

using DeployAgent.Core;

namespace DeployAgent.App.SensorLab
{
	public class SensorLabTask : Task
	{
		public SensorLabTask(SensorLabPackage package, string name, string description = null, params TaskItem[] taskItems)
			: base(package, name, description, taskItems)
		{
		}
	}

	public abstract class SensorLabTaskItem : TaskItem
	{
		protected SensorLabTaskItem(SensorLabTask task, string name, string description = null, Action operation = null)
			: base(task, name, description, operation)
		{
		}

		public new SensorLabTask Task
		{
			get { return base.Task as SensorLabTask; }
		}
	}
}
