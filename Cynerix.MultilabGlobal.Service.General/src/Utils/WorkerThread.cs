using System;
using System.Collections.Generic;
using System.Threading;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// A named background thread that runs queued work items one at a time, in queue order.
    /// </summary>
    public class WorkerThread : IDisposable
    {
        private readonly Queue<Tuple<Action<object>, object>> _queue = new Queue<Tuple<Action<object>, object>>();
        private readonly TimeSpan _startTimeout;
        private readonly TimeSpan _stopTimeout;
        private Thread _thread;
        private bool _disposed;

        public WorkerThread(string name)
            : this(name, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5))
        {
        }

        /// <param name="startTimeout">How long Start waits for the thread to run.</param>
        /// <param name="stopTimeout">How long Dispose waits for the thread to end.</param>
        public WorkerThread(string name, TimeSpan startTimeout, TimeSpan stopTimeout)
        {
            Name = name;
            _startTimeout = startTimeout;
            _stopTimeout = stopTimeout;
        }

        public string Name { get; }

        /// <summary>
        /// True: work still queued at disposal is dropped. False: the thread runs it before it ends.
        /// </summary>
        public bool EmptyQueueOnDisposal { get; set; }

        public void Start()
        {
            using (var started = new ManualResetEventSlim())
            {
                lock (_queue)
                {
                    if (_thread != null || _disposed)
                        return;
                    _thread = new Thread(() => { started.Set(); Run(); }) { Name = Name, IsBackground = true };
                    _thread.Start();
                }
                started.Wait(_startTimeout);
            }
        }

        /// <summary>Queues the action with its state; returns the number of items queued.</summary>
        public int QueueUserWorkItem(Action<object> action, object state = null)
        {
            lock (_queue)
            {
                if (_disposed)
                    return 0;
                _queue.Enqueue(Tuple.Create(action, state));
                Monitor.Pulse(_queue);
                return _queue.Count;
            }
        }

        /// <summary>Runs the function on the worker and waits for its result (default when disposed first).</summary>
        public T QueueUserWorkItemSynced<T>(Func<object, T> function, object state)
        {
            T result = default(T);
            System.Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                if (QueueUserWorkItem(s =>
                    {
                        try { result = function(s); }
                        catch (System.Exception e) { error = e; }
                        finally { done.Set(); }
                    }, state) == 0)
                    return result;
                while (!done.Wait(100))
                {
                    lock (_queue)
                        if (_disposed && _thread == null)
                            return result;
                }
            }
            if (error != null)
                throw error;
            return result;
        }

        public void Clear()
        {
            lock (_queue)
                _queue.Clear();
        }

        private void Run()
        {
            while (true)
            {
                Tuple<Action<object>, object> item;
                lock (_queue)
                {
                    while (_queue.Count == 0 && !_disposed)
                        Monitor.Wait(_queue);
                    if (_queue.Count == 0)
                        break;
                    item = _queue.Dequeue();
                }
                try
                {
                    item.Item1(item.Item2);
                }
                catch (System.Exception)
                {
                    // A failing item must not end the worker.
                }
            }
            lock (_queue)
                _thread = null;
        }

        public void Dispose()
        {
            Thread thread;
            lock (_queue)
            {
                if (_disposed)
                    return;
                _disposed = true;
                if (EmptyQueueOnDisposal)
                    _queue.Clear();
                Monitor.PulseAll(_queue);
                thread = _thread;
            }
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join(_stopTimeout);
        }
    }

    /// <summary>
    /// Shared workers for jobs that must not run side by side (one BCD output each, database writes).
    /// </summary>
    public static class WorkerThreadCatalog
    {
        public static WorkerThread BCD1Worker { get; } = Started("BCD1Worker");

        public static WorkerThread BCD2Worker { get; } = Started("BCD2Worker");

        public static WorkerThread DatabaseWorker { get; } = Started("DatabaseWorker");

        /// <summary>Configures connected wireless modules, one at a time.</summary>
        public static WorkerThread WlConfiguratorWorker { get; } = Started("WlConfiguratorWorker");

        private static WorkerThread Started(string name)
        {
            var worker = new WorkerThread(name);
            worker.Start();
            return worker;
        }
    }
}
