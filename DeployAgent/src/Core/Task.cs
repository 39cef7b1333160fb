/*
 * A Task groups ordered TaskItem objects under a Package and runs them the way Package runs tasks:
 * DoRun runs every item, and RunFrom skips the items before the named one and runs that item and
 * all items after it. Each item's StopRunning is hooked to a handler that rethrows the item's
 * error, so the first failing item stops the rest and its error becomes the task's StopRunning
 * error.
 */
using System.Collections.Generic;

namespace DeployAgent.Core
{
	public class Task : RunnableBase
	{
		#region Fields

		Package _package;
		List<TaskItem> _taskItems;

		#endregion

		#region Constructors

		public Task(Package package, string name, string description = null, params TaskItem[] taskItems)
			: base(name, description)
		{
			_package = package;

			_taskItems = new List<TaskItem>();

			if (taskItems != null)
			{
				foreach (TaskItem taskItem in taskItems)
				{
					if (taskItem != null)
					{
						_taskItems.Add(taskItem);
					}
				}
			}
		}

		#endregion

		#region Properties

		public List<TaskItem> TaskItems
		{
			get { return _taskItems; }
		}

		public Package Package
		{
			get { return _package; }
		}

		#endregion

		#region Event Handlers

		private void taskItem_StopRunning(object sender, StopRunningEventArgs e)
		{
			if (e.HasError)
			{
				throw e.Error;
			}
		}

		#endregion

		#region Methods

		protected override void DoRun()
		{
			foreach (TaskItem taskItem in _taskItems)
			{
				taskItem.StopRunning += new System.EventHandler<StopRunningEventArgs>(taskItem_StopRunning);
				taskItem.Run();
			}
		}

		/// <summary>
		/// Example: with items a, b and c, RunFrom("b") marks a skipped and runs b then c; if no
		/// item matches, all items are skipped, but StartRunning and StopRunning are still raised.
		/// </summary>
		public void RunFrom(string taskItemName)
		{
			System.Exception exception = null;
			try
			{
				if (ShouldRun())
				{
					RaiseStartRunning();
					bool continueRun = false;
					foreach (TaskItem taskItem in _taskItems)
					{
						taskItem.StopRunning += new System.EventHandler<StopRunningEventArgs>(taskItem_StopRunning);

                        if (taskItem.Name == taskItemName)
						{
							continueRun = true;
						} 

                        if (continueRun)
						{
							taskItem.Run();
						}
						else
						{
							taskItem.RaiseSkipped();
						}
					}
				}
			}
			catch (System.Exception error)
			{
				exception = error;
			}
			finally
			{
				RaiseStopRunning(exception);
			}
		}

		#endregion

		#region IDisposable

		public override void Dispose()
		{
			foreach (TaskItem taskItem in _taskItems)
			{
				taskItem.Dispose();
			}
			_taskItems.Clear();
			_package = null;

			base.Dispose();
		}

		#endregion
	}
}
