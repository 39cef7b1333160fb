/*
 * Leaf unit of work: running a TaskItem calls Execute, which invokes the optional Action given at
 * construction and does nothing when it is null. Subclasses either pass an Action or override
 * Execute or DoRun, as HardwareIdTaskItem overrides DoRun.
 */
using System;

namespace DeployAgent.Core
{
	public class TaskItem : RunnableBase
	{
		#region Fields

		Action _operation;

		Task _task;

		#endregion

		#region Constructors

		public TaskItem(Task task, string name, string description = null, Action operation = null)
			: base(name, description)
		{
			_task = task;
			_operation = operation;
		}

		#endregion

		#region Properties

		public Action Operation
		{
			get { return _operation; }
		}

		public Task Task
		{
			get { return _task; }
		}

		#endregion

		#region Methods

		public virtual void Execute()
		{
			Action operation = Operation;

			if (operation != null)
			{
				operation();
			}
		}

		protected override void DoRun()
		{
			Execute();
		}

		#endregion

		#region IDisposable

		public override void Dispose()
		{
			_task = null;

			base.Dispose();
		}

		#endregion
	}
}
