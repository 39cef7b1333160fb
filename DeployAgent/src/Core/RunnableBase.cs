/*
 * Base for packages, tasks and task items: Run checks ShouldRun, then either raises StartRunning
 * and calls the subclass's DoRun or raises Skipped, and always ends by raising StopRunning with
 * any exception DoRun threw. Run does not rethrow by itself; callers see failures only through
 * StopRunning, and a handler that throws there propagates out of Run.
 */
using System;

namespace DeployAgent.Core
{
	public abstract class RunnableBase : IRunnable
	{
        #region Abstract Methods

        protected abstract void DoRun();
	    
        #endregion

		#region Fields

		string _name;
		string _description;

		#endregion

		#region Constructors

		protected RunnableBase(string name, string description = null)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			_name = name;
			// A null description becomes the name, so Description is never null.
			_description = description ?? _name;
		}

		#endregion

		#region Properties

		public string Name
		{
			get { return _name; }
		}

		public string Description
		{
			get { return _description; }
		}

		#endregion

		#region Events

		public event EventHandler StartRunning;
		public event EventHandler Skipped;
		public event EventHandler<StopRunningEventArgs> StopRunning;

		#endregion

		#region Methods

		public virtual bool ShouldRun()
		{
			return true;
		}

		public void Run()
		{
			System.Exception exception = null;
			try
			{
				if (ShouldRun())
				{
					RaiseStartRunning();
					DoRun();
				}
				else
				{
					RaiseSkipped();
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

		/// <summary>
		/// Only drops event subscribers; Package, Task and TaskItem extend it to release their
		/// children and back-references.
		/// </summary>
		public virtual void Dispose()
		{
			StartRunning = null;
			StopRunning = null;
			Skipped = null;
		}

		#endregion

		#region Event ragising

		protected internal virtual void RaiseStartRunning()
		{
			if (StartRunning != null)
			{
				StartRunning(this, EventArgs.Empty);
			}
		}

		protected internal virtual void RaiseSkipped()
		{
			if (Skipped != null)
			{
				Skipped(this, EventArgs.Empty);
			}
		}

		protected internal virtual void RaiseStopRunning(Exception error)
		{
			if (StopRunning != null)
			{
				StopRunning(this, new StopRunningEventArgs(error));
			}
		}

		#endregion
	}
}
