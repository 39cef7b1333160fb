using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Cynerix.iM2.Wireless.Driver
{
    /// <summary>
    /// Runs WorkItemReceived for each item on a single background thread, in enqueue order, so
    /// handlers never run concurrently with each other.
    /// </summary>
    internal class WorkerQueue<T> : IDisposable
    {
        private ConcurrentQueue<QueuedWorkItem<T>> _queue;
        private AutoResetEvent _waitHandle;
        private Thread _workerThread;
        private bool _run;
        private bool _disposed;

        public event Action<T> WorkItemReceived;

        public WorkerQueue(string threadName = "Module Queue Thread")
        {
            _queue = new ConcurrentQueue<QueuedWorkItem<T>>();
            _waitHandle = new AutoResetEvent(false);
            _run = true;
            _disposed = false;
            // Background thread, so it does not keep the process alive.
            _workerThread = new Thread(DoWork) { IsBackground = true, Name = threadName };
            _workerThread.Start();
        }

        /// <summary>
        /// With block=true the caller waits until the item has been handled, and a handler
        /// exception is rethrown here. Without blocking the exception check runs at once, before
        /// handling, so handler errors do not reach the caller. Never block from inside a handler,
        /// because the single worker would then wait on itself.
        /// </summary>
        public void Enqueue(T workItem, bool block = false)
        {
            var handle = block ? new AutoResetEvent(false) : null;
            var queuedItem = new QueuedWorkItem<T>(workItem, handle);
            _queue.Enqueue(queuedItem);
            // AutoResetEvent keeps one pending signal, so an item enqueued between TryDequeue and
            // WaitOne still wakes the worker.
            _waitHandle.Set();
            if (block)
            {
                handle.WaitOne();
            }
            if (queuedItem.OccurredException != null)
            {
                throw queuedItem.OccurredException;
            }
        }

        private void DoWork()
        {
            while (_run)
            {
                QueuedWorkItem<T> workItem;

                if (_queue.TryDequeue(out workItem))
                {
                    try
                    {
                        // With no subscriber the item is dropped, but a blocked caller is still
                        // released below.
                        if (WorkItemReceived != null)
                        {
                            WorkItemReceived(workItem.WorkItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Kept for the blocked caller to rethrow, so one failing item does not end
                        // the worker thread.
                        workItem.OccurredException = ex;
                    }
                    finally
                    {
                        if (workItem.Handle != null)
                        {
                            // prevents blocking the calling thread forever
                            workItem.Handle.Set();
                        }
                    }
                }
                else
                {
                    // Sleeps until Enqueue or CleanUp signals.
                    _waitHandle.WaitOne();
                }
            }
        }

        /// <summary>
        /// Implement IDisposable
        /// Do not make this method virtual.
        /// A derived class should not be able to override this method.
        /// </summary>
        public void Dispose()
        {
            CleanUp(true);
        }

        /// <summary>
        /// This destructor will run only if the Dispose method
        /// does not get called.
        /// </summary>
        ~WorkerQueue()
        {
            CleanUp(false);
        }

        /// <summary>
        /// Cleanup is called by this object's destructor or its Dispose() method.
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether this method is being called by a Dispose method (true), or by
        /// the garbage collector (false).
        /// The parameter's value should be passed on from your destructor or Dispose method.
        /// </param>
        private void CleanUp(bool disposing)
        {
            // Be sure we have not already been disposed.

            if (!this._disposed)
            {
                // _run is cleared before the signal, so the woken worker sees false and exits;
                // items still queued are not handled.
                this._run = false;
                this._waitHandle.Set();

                if (disposing)
                {
                    // Tell the garbage collector to not call this
                    // instance's finalizer.
                    GC.SuppressFinalize(this);
                }

                // Indicate that this object has been disposed.
                this._disposed = true;
            }
        }

        internal class QueuedWorkItem<QT>
        {
            public QT WorkItem { get; set; }

            public AutoResetEvent Handle { get; set; }

            public Exception OccurredException { get; set; }

            public QueuedWorkItem(QT workItem, AutoResetEvent handle = null)
            {
                this.WorkItem = workItem;
                this.Handle = handle;
            }
        }
    }
}
