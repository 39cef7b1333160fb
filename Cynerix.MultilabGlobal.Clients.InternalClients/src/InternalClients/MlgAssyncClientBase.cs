/*
 * Moves operation arguments off the caller's thread. FillDelegate hooks QueueArgument onto the
 * base class's operation delegate and starts a background thread that drains the queue, passing
 * each argument to this class's own hiding MlgClientOperationsAll delegate. An AutoResetEvent
 * wakes the thread whenever something is enqueued. Dispose clears the delegate, stops the loop and
 * joins the thread.
 */
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
	public abstract class MlgAssyncClientBase : MlgClientInternal
	{
		private volatile bool _isProcessing = true;

		private ConcurrentQueue<MlgOperationArgumentBase> _queuedArguments = new ConcurrentQueue<MlgOperationArgumentBase>();

		private AutoResetEvent _signal = new AutoResetEvent(false);

		private volatile bool disposed;

		private Thread _processThread;

		/// <summary>
		/// Hides the base member, so handlers attached here run on the worker thread while the base
		/// delegate only feeds the queue.
		/// </summary>
		protected new Operation MlgClientOperationsAll;

		private void QueueArgument(MlgOperationArgumentBase arg)
		{
			if (!disposed)
			{
				_queuedArguments.Enqueue(arg);
				_signal.Set();
			}
		}

		/// <summary>
		/// Drains everything queued, then sleeps until signalled or for at most 1000 ms, so a stop
		/// request is noticed within about a second.
		/// </summary>
		private void ProcessQueue()
		{
			while (_isProcessing)
			{
				MlgOperationArgumentBase result;
				while (_queuedArguments.TryDequeue(out result))
				{
					if (result != null)
					{
						try
						{
							if (MlgClientOperationsAll != null)
							{
								MlgClientOperationsAll(result);
							}
						}
						catch (Exception ex)
						{
							// A failing handler is logged and skipped, so one bad argument does
							// not end the worker loop.
							MlgLogger.Instance.WriteLogEntryAssync(ex, "Processing arg failed: " + result.GetType().Name, CategorySource.Error, TraceEventType.Error, PriorityFilter.Error);
						}
					}
					if (!_isProcessing)
					{
						break;
					}
				}
				_signal.WaitOne(1000);
			}
		}

		protected override void FillDelegate()
		{
			base.FillDelegate();
			base.MlgClientOperationsAll += QueueArgument;
			_processThread = new Thread(ProcessQueue);
			_processThread.IsBackground = true;
			_processThread.Start();
			MlgLogger.Instance.WriteLogEntryAssync("Process thread (internal client) started on" + GetType().Name, CategorySource.Message, TraceEventType.Information, PriorityFilter.All ^ PriorityFilter.Telegram);
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				MlgClientOperationsAll = null;
				_isProcessing = false;
				if (_processThread != null)
				{
					try
					{
						// Blocks until the loop sees _isProcessing false, which can take up to the
						// 1000 ms wait plus any handler still running.
						_processThread.Join();
					}
					catch (Exception ex)
					{
						MlgLogger.Instance.WriteLogEntryAssync(ex, "Failure joining on Process thread (internal client)", CategorySource.Error, TraceEventType.Error, PriorityFilter.Error);
					}
					_processThread = null;
				}
				disposed = true;
			}
			base.Dispose(disposing);
		}
	}
}
