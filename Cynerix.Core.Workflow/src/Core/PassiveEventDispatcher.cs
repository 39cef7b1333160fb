using System;
using System.Collections.Generic;

using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Workflow.Core
{
    /// <summary>
    /// Core event dispatcher implementation that traverses the state machine with a call to Run().
    /// </summary>
    public abstract class PassiveEventDispatcher : IEventDispatcher
    {
        /// <summary>
        /// Set to null on disposal. Run() and Dispatch() check IsDisposed first, so they throw
        /// instead of touching it.
        /// </summary>
        private Queue<IEvent> _eventQueue;

        // this lock is used to sync this.Run(), this.Dispatch() and this.Dispose()
        private readonly object _syncLock;

        /// <summary>
        /// Creates a new event dispatcher instance.
        /// </summary>
        public PassiveEventDispatcher()
        {
            _eventQueue = new Queue<IEvent>();

            _syncLock = new object();
        }

        /// <summary>
        /// Gets whether traversal has been terminated.
        /// </summary>
        public bool IsTerminated { get; private set; }

        /// <summary>
        /// Gets whether traversal has been aborted.
        /// </summary>
        public bool IsAborted { get; private set; }

        /// <summary>
        /// Gets whether the instance has been disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Gets raised when traversal has been terminated.
        /// </summary>
        public event EventHandler Terminated;

        /// <summary>
        /// Is raised before an event is going to run.
        /// </summary>
        public event DataEventHandler<IEvent> Received;

        /// <summary>
        /// Traverses the state machine until a termination is requested or no new events are left.
        /// </summary>
        public void Run()
        {
            // The whole drain holds the lock, so Dispatch() from other threads waits until Run()
            // returns. The lock is reentrant: a handler dispatching on this thread enqueues at
            // once, and the event is handled in this same Run().
            lock (_syncLock)
            {
                ThrowIfDisposed();

                // process queue until its empty or traversal was terminated:
                while (_eventQueue.Count > 0 && !IsTerminated)
                {
                    // The loop ends on an empty queue or once IsTerminated is set. An exception from
                    // a subscriber or handler leaves Run() with the rest of the queue intact.
                    var ev = _eventQueue.Dequeue();

                    // notifies that event will be sent:
                    Received?.Invoke(this, new EventArgs<IEvent>(ev));

                    // deletegate handling of received event
                    OnHandleReceivedEvent(ev);
                }
            }
        }
        /// <summary>
        /// Dispatches the event for receipt in state machine thread.
        /// </summary>
        /// <param name="evnt">The event to be dispatched.</param>
        public void Dispatch(IEvent evnt)
        {
            if (evnt == null)
            {
                throw new ArgumentNullException("evnt");
            }

            lock (_syncLock)
            {
                ThrowIfDisposed();

                // put event into queue:

                _eventQueue.Enqueue(evnt);
            }
        }
        private void Abort()
        {
            // not already shut down?
            if (!IsTerminated)
            {
                // Called from Dispose() with _syncLock held. Dispatch() and Run() re-enter it on
                // the same thread.
                Dispatch(new AbortEvent
                            {
                                AbortStateMachine = true
                            });

                // processes remaining events (event abort command only) until termination was successful:
                while (!IsTerminated)
                {
                    // Repeats until a handler calls Terminate(), so OnHandleReceivedEvent must
                    // terminate on the AbortEvent or this never ends.
                    Run();
                }
            }
        }
        /// <summary>
        /// Frees or resets unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // make sure Run() and Dispatch() cannot interfere:
            lock (_syncLock)
            {
                if (!IsDisposed)
                {
                    // abort processing beforehand:
                    Abort();

                    // detach everything:
                    _eventQueue.Clear();
                    // Cleared first so queued events are released even though the reference is
                    // dropped.
                    _eventQueue = null;

                    // call derived implementation:
                    Dispose(disposing: true);

                    // mark instance as disposed:
                    this.IsDisposed = true;

                    // no need to process the finalizer now:
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Terminates traversal as soon as the currently receiving event has been handled.
        /// </summary>
        /// <param name="aborted">Whether to signal that the traversal has been aborted.</param>
        protected void Terminate(bool aborted = false)
        {
            // do not allow terminating more than once:
            if (!IsTerminated)
            {
                // IsAborted is set before IsTerminated and before Terminated is raised, so
                // subscribers see both values. Unlike the active dispatcher, subscribers run
                // synchronously on the calling thread.
                IsAborted = aborted;
                IsTerminated = true;
                if (Terminated != null)
                {
                    Terminated(this, EventArgs.Empty);
                }
            }
        }

        private void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Gets called to handle a newly received event data.
        /// </summary>
        /// <param name="evnt">The received event.</param>
        protected abstract void OnHandleReceivedEvent(IEvent evnt);

        /// <summary>
        /// Frees or resets resources of the derived implementation.
        /// </summary>
        /// <param name="disposing">Whether called from Dispose().</param>
        protected abstract void Dispose(bool disposing);
    }
}
