/*
 * Base for tasks with a run/stop lifecycle guarded by ThisLock. Run rejects a second start,
 * records the state and calls OnRun. Stop rejects an idle task, calls OnStop and always clears
 * State and the running flag. Exceptions from either hook other than RunnableException are wrapped
 * in one naming the task, and Dispose(true) stops a running task.
 */
using System;
using System.Collections;

namespace Cynerix.iM2.General.Tasks
{
	/// <summary>
	/// Abstract base class for runnable task implementations.
	/// </summary>
	public abstract class RunnableTask : IDisposable
	{
		public bool IsRunning { get { return _running; } }
		public virtual string Name { get { return this.GetType().Name; } }
		public IDictionary State { get; private set; }

		/// <summary>
		/// Subclasses may return a shared object; Executor locks each child's ThisLock around its
		/// Run and Stop.
		/// </summary>
		public virtual object ThisLock { get { return this; } }
		protected abstract void OnRun(IDictionary state);
		protected abstract void OnStop();

		public void Run(IDictionary state)
		{
			lock (ThisLock)
			{
				if (IsRunning)
					throw new InvalidOperationException(String.Format("Prohibited to run when running: {0}.", Name));

				try
				{
					// The flag is set before OnRun, so OnRun may call Stop on itself; if OnRun
					// throws without doing so, IsRunning stays true.
					_running = true;
					this.State = state;
					OnRun(State);
				}
				catch (RunnableException)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new RunnableException(String.Format("Failure caught running: {0}.", this.Name), ex);
				}
			}
		}

		public void Stop()
		{
			lock (ThisLock)
			{
				if (!IsRunning)
					throw new InvalidOperationException(String.Format("Prohibited to stop when not running: {0}.", Name));

				try
				{
					OnStop();
				}
				catch (RunnableException)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new RunnableException(String.Format("Failure caught stopping: {0}.", this.Name), ex);
				}
				finally
				{
					this.State = null;
					_running = false;
				}
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (ThisLock)
				{
					if (IsRunning)
						Stop();
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private volatile bool _running;
	}
}
