using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Cynerix.iM2.General.Tasks
{
	/// <summary>
	/// Multiple producers, one consumer - with fixed for ever pair of Producer and Consumer, you do have not to worry about how the work items will be serialized, all this serialization job is done by the Quaue into the SynchroniztionContext family implemented here. 
	/// </summary>
	public class Consumer : SynchronizationContext, IDisposable
	{
		/// <summary>
		/// Runs every posted or sent callback on one dedicated background thread, in enqueue order.
		/// </summary>
		private sealed class WorkItem
		{
			public SendOrPostCallback callback;
			public object data;
		}

		private volatile bool _disposed;
		private volatile bool _closing;
		private volatile bool _aborting;
		private Thread _consumerThread;
		private AutoResetEvent _signal = new AutoResetEvent(false);
		private ConcurrentQueue<WorkItem> _queue = new ConcurrentQueue<WorkItem>();

		public Consumer(string optionalConsumerThreadName = null)
		{
			_consumerThread = new Thread(Consume);
			InitializeConsumer(_consumerThread, optionalConsumerThreadName);
			// Overrides of InitializeConsumer must not start the thread, because the constructor
			// starts it.
			if ((_consumerThread.ThreadState & System.Threading.ThreadState.Unstarted) != System.Threading.ThreadState.Unstarted)
				throw new InvalidOperationException("The consumer thread is not Unstarted.");
			_consumerThread.Start();
		}

		/// <summary>
		/// Called from the base constructor, so an override runs before any derived constructor
		/// body.
		/// </summary>
		public virtual void InitializeConsumer(Thread consumerThread, string optionalConsumerThreadName)
		{
			consumerThread.IsBackground = true;
			if (string.IsNullOrEmpty(optionalConsumerThreadName))
				consumerThread.Name = this.GetType().Name + consumerThread.ManagedThreadId.ToString();
			else
				consumerThread.Name = optionalConsumerThreadName;
		}

		public override void Post(SendOrPostCallback d, Object state)
		{
			if (_disposed)
				throw new ObjectDisposedException(this.GetType().FullName);

			// An exception is traced instead of escaping, because an escaping exception would end
			// the consumer thread.
			var defaultedD = new SendOrPostCallback((arg) =>
			{
				try
				{
					d(arg);
				}
				catch (Exception ex)
				{
					// Exceptions should not be propagated, as it's fire and forget...
					Trace.WriteLine(string.Format("Post exception caught in {0}: {1}", InternalThread.Name, ex.ToString()));
				}
			});
			Queue(defaultedD, state);
		}

		/// <summary>
		/// Typed form of Post: the state reaches the callback as a T.
		/// </summary>
		public void Post<T>(Action<T> d, T state)
		{
			Post(new SendOrPostCallback(o => d((T)o)), state);
		}

		public override void Send(SendOrPostCallback d, Object state)
		{
			if (_disposed)
				throw new ObjectDisposedException(this.GetType().FullName);

			// Blocks until the callback has run. Calling Send from the consumer thread itself
			// would wait forever. A callback failure is rethrown, wrapped, on the caller.
			var signal = new ManualResetEventSlim(false);
			Exception savedException = null;
			var defaultedD = new SendOrPostCallback((arg) =>
			{
				try
				{
					d(arg);
				}
				catch (Exception ex)
				{
					savedException = ex;
				}
				signal.Set();
			});
			Queue(defaultedD, state);
			signal.Wait();

			if(savedException != null)
			{
				throw new TargetInvocationException("An exception occured invoking the target.", savedException);
			}
		}

		/// <summary>
		/// Enqueue a stop command to the WorkItems queue and synchronously wait the consumer to stop.
		/// </summary>
		public void Close()
		{
			lock (this)
			{
				if (!_disposed)
				{
					_closing = true;
					// int.MaxValue milliseconds is about 24.8 days, so in practice this waits for
					// the thread to end.
					OnShutdown(TimeSpan.FromMilliseconds(int.MaxValue));
					_closing = false;
				}
			}
		}

		/// <summary>
		/// Abort consumer thread, waiting for it to stop.
		/// </summary>
		public void Abort()
		{
			Abort(TimeSpan.FromMilliseconds(int.MaxValue));
		}

		/// <summary>
		/// Signal the consumer to abort and wait up to the given timeout for it to stop.
		/// </summary>
		public void Abort(TimeSpan timeout)
		{
			lock (this)
			{
				if (!_disposed)
				{
					_aborting = true;
					OnShutdown(timeout);
					_aborting = false;
				}
			}
		}

		public void Dispose()
		{
			Close();
		}

		public Thread InternalThread { get { return _consumerThread; } }

		private void Queue(SendOrPostCallback d, object state)
		{
			if (_disposed)
				throw new ObjectDisposedException(this.GetType().FullName);

			var workItem = new WorkItem()
			{
				callback = d,
				data = state,
			};

			// The consumer thread enqueues without the lock, since Close or Abort may hold it
			// while joining this thread.
			if (Thread.CurrentThread == _consumerThread)
			{
				_queue.Enqueue(workItem);
				_signal.Set();
				return;
			}

			lock (this)
			{
				// Checked again under the lock because OnShutdown runs under the same lock and
				// nulls the queue.
				if (_disposed)
					throw new ObjectDisposedException(this.GetType().FullName);
				_queue.Enqueue(workItem);
				_signal.Set();
			}
		}

		private void OnShutdown(TimeSpan timeout)
		{
			// Wakes the consumer so it sees the closing or aborting flag. If the join times out,
			// the thread is aborted.
			_signal.Set();
			try
			{
				if (!_consumerThread.Join(timeout))
					_consumerThread.Abort();
			}
			catch (ThreadStateException)
			{
			}
			_consumerThread = null;
			_signal = null;
			_queue = null;
			// Set last, after the fields are cleared.
			_disposed = true;
		}

		private void Consume()
		{
			while (true)
			{
				_signal.WaitOne(int.MaxValue);
				// A drain already in progress continues on Close; only Abort stops between items.
				// On Close, items still queued are run before the thread ends.
				if (_aborting)
					break;
				WorkItem workItem = null;
				while (_queue.TryDequeue(out workItem))
				{
					if (_aborting)
						break;
					workItem.callback(workItem.data);
				}
				if (_closing && _queue.IsEmpty)
					break;
			}
		}
	}
}
