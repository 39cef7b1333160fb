/*
 * Runs a list of child RunnableTasks as one task. OnRun starts the children in list order, each
 * under its own ThisLock, and OnStop stops the running ones in reverse order. A failure while
 * starting ends the sequence, stops the executor itself and rethrows through
 * AggregateException.ThrowRootCause. Failures while stopping are collected, so every child still
 * gets a stop attempt. The list members lock the executor's ThisLock, which Run and Stop also
 * hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.iM2.General.Tasks
{
	/// <summary>
	/// <see cref="RunnableTask"/> execution manager.
	/// </summary>
	public class Executor : RunnableTask, IList<RunnableTask>
	{
		public Executor()
		{
			_tasks = new List<RunnableTask>();
		}

		/// <summary>
		/// Every child receives the same state dictionary; a child that is already running is
		/// stopped first, because Run rejects a running task.
		/// </summary>
		protected override void OnRun(IDictionary state)
		{
			AggregateException exceptions = null;
			foreach (var child in this)
			{
				try
				{
					lock (child.ThisLock)
					{
						if (child.IsRunning)
							child.Stop();
						child.Run(state);
					}
				}
				catch (Exception ex)
				{
					// The first failing child ends the loop, so later children are never started.
					exceptions = new AggregateException();
					exceptions.AddException(ex);
					break;
				}
			}
			if (exceptions != null)
			{
				try
				{
					// Run set IsRunning before calling OnRun, so this Stop passes its check and
					// runs OnStop, which stops, in reverse, the children started so far.
					Stop();
				}
				catch (Exception ex)
				{
					exceptions.AddException(ex);
				}
				AggregateException.ThrowRootCause(exceptions);
			}
		}

		protected override void OnStop()
		{
			AggregateException exceptions = null;
			// Stopping in reverse undoes the start order; a failing child is recorded and the loop
			// goes on to the rest.
			foreach (var child in this.Reverse())
			{
				try
				{
					lock (child.ThisLock)
					{
						if (child.IsRunning)
							child.Stop();
					}
				}
				catch (Exception ex)
				{
					if (exceptions == null)
						exceptions = new AggregateException();
					exceptions.AddException(ex);
				}
			}
			if (exceptions != null)
			{
				AggregateException.ThrowRootCause(exceptions);
			}
		}

		#region IList<RunnableTask>

		/// <summary>
		/// Holding ThisLock means list edits wait while Run or Stop is in progress on another
		/// thread.
		/// </summary>
		public int IndexOf(RunnableTask item) { lock (this.ThisLock) return _tasks.IndexOf(item); }

		public void Insert(int index, RunnableTask item) { lock (this.ThisLock) _tasks.Insert(index, item); }

		public void RemoveAt(int index) { lock (this.ThisLock) _tasks.RemoveAt(index); }

		public RunnableTask this[int index]
		{
			get { lock (this.ThisLock) return _tasks[index]; }
			set { lock (this.ThisLock) _tasks[index] = value; }
		}

		public void Add(RunnableTask item) { lock (this.ThisLock) _tasks.Add(item); }

		public void Clear() { lock (this.ThisLock) _tasks.Clear(); }

		public bool Contains(RunnableTask item) { lock (this.ThisLock) return _tasks.Contains(item); }

		public void CopyTo(RunnableTask[] array, int arrayIndex) { lock (this.ThisLock) _tasks.CopyTo(array, arrayIndex); }

		public int Count { get { lock (this.ThisLock) return _tasks.Count; } }

		public bool IsReadOnly { get { return false; } }

		public bool Remove(RunnableTask item) { lock (this.ThisLock) return _tasks.Remove(item); }

		public IEnumerator<RunnableTask> GetEnumerator() { return _tasks.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		#endregion

		private List<RunnableTask> _tasks;
	}
}
